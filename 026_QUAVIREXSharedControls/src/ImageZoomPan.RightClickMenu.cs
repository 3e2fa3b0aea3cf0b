/*
 * Builds the right-click menu of the zoom/pan image control from scratch and handles the clicks of
 * several of its items. The items depend on which edit mode is active, on feature flags, and on
 * what the user last right-clicked: an annotation, its handle or line, or a distance marker.
 * PrepMenuRtClkFrame reads shared fields that are set elsewhere (_clickedAnnotation,
 * _activeAnnotation, _clickedAnnotHandle, _clickedAnnotLine, _clickedScreenPoint,
 * _clickedDistMarker), so they must be current before the menu is built and again when a handler
 * runs. Sections are appended in a fixed order: annotation editing, region segments, distance
 * markers, ROIs, a user item, max zoom, then copy and paste. The edit handlers change the clicked
 * annotation, most of them notify the annotation container, and all of them call Invalidate so the
 * control repaints.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Printing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraEditors;
using ImageAccess;
using QUAVIREX;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Segmentation;
using QUAVIREX.AutoAssetAlarm;
using Emgu.CV;
using Emgu.CV.Structure;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        /// <summary>
        /// format context menu based on where user right-clicked - this allows a unique context menu based on where user right-clicks
        /// </summary>
        protected virtual void PrepMenuRtClkFrame()
        {
            // Removes the items from the previous right-click so each call rebuilds the menu from
            // current state; without this, items would pile up across clicks.
            this._mnuRightClick.Items.Clear();

            // Generic annotation items appear only when no region, distance-marker or
            // segmentation-object edit is active, so they never mix with the edit-mode sections
            // further down.
            if ((!_regionEditActive && !_distMarkersEditActive) && !_segObjEditActive)
            {
                // Either flag is enough to enter this section; the ROI-array flag opens it even
                // when plain annotations are not allowed.
                if ((_allowAnnotations || _allowRoiArray))
                {
                    // With no annotations in the container, this whole section adds nothing,
                    // including the z-order and delete items for a clicked annotation.
                    if (this._annotationContainer.AnnotationsPresent)
                    {
                        //add point delete menu item
                        List<ToolStripMenuItem> menuItemsMain = new List<ToolStripMenuItem>();

                        //try to handle annotation point delete and point insertions
                        if (_clickedAnnotation == _activeAnnotation)
                        {
                            // Vertex items are built only when the clicked annotation is also the
                            // active one, and only for these three shape types, which have
                            // editable points.
                            if (_activeAnnotation is PolygonAnnotation || _activeAnnotation is PolylineAnnotation ||
                                _activeAnnotation is MeasurementAnnotation)
                            {
                                // Each as-cast yields null unless the active annotation is of that
                                // type, so each block below runs only for a matching type.
                                PolygonAnnotation actPoly = _activeAnnotation as PolygonAnnotation;
                                PolylineAnnotation actPoly2 = _activeAnnotation as PolylineAnnotation;
                                MeasurementAnnotation actPoly3 = _activeAnnotation as MeasurementAnnotation;
                                // Records whether any point item was added, so the separator
                                // marker after this block is added only when real items precede
                                // it.
                                bool powerUsed = false;

                                //handle delete point of polygon
                                if (actPoly != null)
                                {
                                    // A handle index of 0 or more means a vertex was hit; the
                                    // else-if gives that precedence over a line hit, so a click on
                                    // a vertex offers delete rather than insert.
                                    if (_clickedAnnotHandle >= 0)
                                    {
                                        ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeletePolygonPoint),
                                            null, new System.EventHandler(this.AnnotDelPt_Click))
                                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeletePolygonPoint) };
                                        // The item is shown but disabled at the minimum point
                                        // count; for example, NumPoints 3 with MinPoints 3
                                        // disables it, while NumPoints 4 enables it.
                                        delItem.Enabled = (actPoly.NumPoints > actPoly.MinPoints);
                                        menuItemsMain.Add(delItem);
                                        powerUsed = true;
                                    }
                                    else if (_clickedAnnotLine >= 0)
                                    {
                                        // Insert is always enabled; AnnotAddPt_Click places the
                                        // new vertex at _clickedScreenPoint on the clicked line.
                                        ToolStripMenuItem insItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.AddPolygonPoint),
                                            null, new System.EventHandler(this.AnnotAddPt_Click))
                                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.AddPolygonPoint) };
                                        insItem.Enabled = true;
                                        menuItemsMain.Add(insItem);
                                        powerUsed = true;
                                    }
                                }

                                //handle delete point of polyline
                                if (actPoly2 != null)
                                {
                                    // Same precedence as for polygons: a vertex hit offers delete,
                                    // and a line hit offers insert.
                                    if (_clickedAnnotHandle >= 0)
                                    {
                                        ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeletePolylinePoint),
                                            null, new System.EventHandler(this.AnnotDelPt_Click))
                                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeletePolylinePoint) };
                                        // Disabled when deleting would leave the polyline with
                                        // fewer than MinPoints points.
                                        delItem.Enabled = (actPoly2.NumPoints > actPoly2.MinPoints);
                                        menuItemsMain.Add(delItem);
                                        powerUsed = true;
                                    }
                                    else if (_clickedAnnotLine >= 0)
                                    {
                                        ToolStripMenuItem insItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.AddPolylinePoint),
                                            null, new System.EventHandler(this.AnnotAddPt_Click))
                                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.AddPolylinePoint) };
                                        insItem.Enabled = true;
                                        menuItemsMain.Add(insItem);
                                        powerUsed = true;
                                    }
                                }

                                //handle dist value & width changes for measurement annot
                                if (actPoly3 != null)
                                {
                                    // Handle indices at or above the number of screen points
                                    // belong to the handles that follow the point handles. For
                                    // example, with 2 points, handles 0 and 1 are point handles
                                    // and handle 2 or higher takes this branch.
                                    if ((_clickedAnnotHandle >= 0) && (_clickedAnnotHandle >= actPoly3.PointsScreen.Length))   //measurement width handle
                                    {
                                        // The auto-position item is offered only while auto
                                        // positioning is off, because turning it on is all that
                                        // MeasAutoVal_Click does.
                                        if (!actPoly3.AutoDisplayPosition)
                                        {
                                            ToolStripMenuItem altItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.MeasAutoPosValue),
                                                null, new System.EventHandler(this.MeasAutoVal_Click))
                                            { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.MeasAutoPosValue) };
                                            altItem.Enabled = true;
                                            menuItemsMain.Add(altItem);
                                            powerUsed = true;
                                        }
                                    }
                                    else if (_clickedAnnotHandle >= 0)    //measurement point position handle
                                    {
                                        // A point handle of a measurement offers a distance edit
                                        // for that point; MeasPointDist_Click uses the same handle
                                        // index to pick the entry in PointDistances.
                                        ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.MeasPointDistance),
                                            null, new System.EventHandler(this.MeasPointDist_Click))
                                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.MeasPointDistance) };
                                        delItem.Enabled = true;
                                        menuItemsMain.Add(delItem);
                                        powerUsed = true;
                                    }
                                }

                                // A menu item with the text "-" serves as a marker here; the loop
                                // below turns it into a real separator when copying the list into
                                // the menu.
                                if (powerUsed)
                                    menuItemsMain.Add(new ToolStripMenuItem("-"));
                            }
                        }

                        //handle clicked non-ROI annotation options
                        if ((_clickedAnnotation != null) && !_clickedAnnotation.IsROI)
                        {
                            ToolStripMenuItem showItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.BringAnnotationToFront),
                                null, new System.EventHandler(this.AnnotBringToFront_Click))
                            { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.BringAnnotationToFront) };
                            showItem.Enabled = true;
                            showItem.Checked = false;
                            menuItemsMain.Add(showItem);

                            ToolStripMenuItem hideItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.SendAnnotationToBack),
                                null, new System.EventHandler(this.AnnotSendToBack_Click))
                            { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.SendAnnotationToBack) };
                            hideItem.Enabled = true;
                            hideItem.Checked = false;
                            menuItemsMain.Add(hideItem);

                            ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeleteAnnotation),
                                null, new System.EventHandler(this.AnnotDelete_Click))
                            { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeleteAnnotation) };
                            delItem.Enabled = true;
                            delItem.Checked = false;
                            menuItemsMain.Add(delItem);

                            if (this._annotationContainer.AnnotationsPresent)
                            {
                                ToolStripMenuItem delAllItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeleteAllAnnotations),
                                    null, new System.EventHandler(this.AnnotDeleteAll_Click))
                                { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeleteAllAnnotations) };
                                delAllItem.Enabled = this._annotationContainer.AnnotationsPresent;
                                delAllItem.Checked = false;
                                menuItemsMain.Add(delAllItem);
                            }
                        }

                        //add menu items to context frame
                        foreach (ToolStripMenuItem item in menuItemsMain)
                        {
                            // The marker is replaced by adding the string "-", which WinForms
                            // ToolStrip collections turn into a ToolStripSeparator instead of a
                            // clickable item.
                            if (item.Text == "-")
                            {
                                this._mnuRightClick.Items.Add("-");
                            }
                            else
                            {
                                this._mnuRightClick.Items.Add(item);
                            }
                        }
                    }
                }
            }

            // Region-segment items appear only when regions are allowed, region editing is on, and
            // the container holds segments of the current edit type.
            if (_allowRegion && _regionEditActive && _annotationContainer.RegionSegmentsPresent(_regionEditType))
            {
                List<ToolStripMenuItem> regionMenuItems = new List<ToolStripMenuItem>();

                //handle delete or insert point for polygon
                if ((_clickedAnnotation == _activeRegionSegment) && _activeRegionSegment is PolygonAnnotation)
                {
                    PolygonAnnotation actPoly = _activeRegionSegment as PolygonAnnotation;

                    if (actPoly != null)
                    {
                        // Same vertex-before-line precedence as for annotations, but these items
                        // call the region-segment handlers instead of the annotation ones.
                        if (_clickedAnnotHandle >= 0)
                        {
                            ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeletePolygonPoint),
                                null, new System.EventHandler(this.RegSegDelPt_Click))
                            { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeletePolygonPoint) };
                            // Disabled when the segment polygon is already at its minimum number
                            // of points.
                            delItem.Enabled = (actPoly.NumPoints > actPoly.MinPoints);
                            regionMenuItems.Add(delItem);
                        }
                        else if (_clickedAnnotLine >= 0)
                        {
                            ToolStripMenuItem insItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.AddPolygonPoint),
                                null, new System.EventHandler(this.RegSegAddPt_Click))
                            { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.AddPolygonPoint) };
                            insItem.Enabled = true;
                            regionMenuItems.Add(insItem);
                        }
                    }
                }

                //handle clicked region segment options
                if ((_clickedAnnotation != null) && _clickedAnnotation.IsRegionSegment)
                {
                    // Delete and delete-all are offered for any clicked region segment, not only
                    // for the active one.
                    ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeleteRegionSegment),
                        null, new System.EventHandler(this.RegSegDelete_Click))
                    { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeleteRegionSegment) };
                    delItem.Enabled = true;
                    delItem.Checked = false;
                    regionMenuItems.Add(delItem);

                    ToolStripMenuItem delAllItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeleteAllRegionSegments),
                        null, new System.EventHandler(this.RegSegDeleteAll_Click))
                    { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeleteAllRegionSegments) };
                    // Enabled according to whether the container holds segments of the region type
                    // currently being edited.
                    delAllItem.Enabled = _annotationContainer.RegionSegmentsPresent(_regionEditType);
                    delAllItem.Checked = false;
                    regionMenuItems.Add(delAllItem);
                }

                //add menu items to context frame
                foreach (ToolStripMenuItem item in regionMenuItems)
                {
                    this._mnuRightClick.Items.Add(item);
                }
            }

            // Distance-marker items appear only when distances are allowed, marker editing is on,
            // and markers exist; a right-click that hits no marker adds nothing here.
            if (_allowDistances && _distMarkersEditActive && _annotationContainer.DistMarkersPresent())
            {
                List<ToolStripMenuItem> distMenuItems = new List<ToolStripMenuItem>();

                //handle clicked distance marker options
                if (_clickedDistMarker != null)
                {
                    // The clicked marker is cast to IDistanceMarker, which throws if it does not
                    // implement that interface. For a default marker the single delete is left
                    // out, while delete-all is still offered.
                    if (!((IDistanceMarker)_clickedDistMarker).IsDefault)
                    {
                        ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeleteDistance),
                            null, new System.EventHandler(this.DistDelete_Click))
                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeleteDistance) };
                        delItem.Enabled = true;
                        delItem.Checked = false;
                        distMenuItems.Add(delItem);
                    }

                    ToolStripMenuItem delAllItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeleteAllDistances),
                        null, new System.EventHandler(this.DistDeleteAll_Click))
                    { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DeleteAllDistances) };
                    delAllItem.Enabled = _annotationContainer.DistMarkersPresent();
                    delAllItem.Checked = false;
                    distMenuItems.Add(delAllItem);
                }

                //add menu items to context frame
                foreach (ToolStripMenuItem item in distMenuItems)
                {
                    this._mnuRightClick.Items.Add(item);
                }
            }

            // The ROI section needs ROI options shown, no other edit mode active, ROIs neither
            // locked nor in filter mode, and an ROI mode other than None or Click.
            if ((_showRoiOptions && !_regionEditActive && !_distMarkersEditActive && !_segObjEditActive) && (!_lockROIs && !_filterModeROIs)
                && (_roiMode != enROIMode.None && _roiMode != enROIMode.Click))
            {
                List<ToolStripMenuItem> roiMenuItems = new List<ToolStripMenuItem>();

                //test if ROIs present in test superset
                if (this._annotationContainer.ROIsPresent)
                {
                    //handle undo roi changes
                    if (_clickedAnnotation != null && _clickedAnnotation.IsROI &&
                        _activeAnnotation != null && _clickedAnnotation.Name == _activeAnnotation.Name &&
                        _annotationContainer.CanUndoRoiChanges((Roi)_clickedAnnotation))
                    {
                        // Undo is offered only when the clicked ROI matches the active annotation
                        // by Name and the container reports that undo is possible; the cast
                        // assumes annotations with IsROI set are Roi instances.
                        ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.UndoRoiChanges),
                            null, new System.EventHandler(RoiUndoChanges_Click))
                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.UndoRoiChanges) };
                        delItem.Enabled = true;
                        delItem.Checked = false;
                        roiMenuItems.Add(delItem);
                    }

                    //refresh clicked ROI
                    if (_parentImageControl.AcquisitionROIsActive &&
                        (!_parentImageControl.AnyEditActive ||
                        ((_activeAnnotation != null) && (_clickedAnnotation != null) && _clickedAnnotation.Name == _activeAnnotation.Name)))
                    {
                        // Refresh requires acquisition ROIs to be active and either no edit in
                        // progress or the clicked ROI being the active one by name; this item also
                        // needs the clicked annotation to be an ROI.
                        if (_clickedAnnotation != null && _clickedAnnotation.IsROI)
                        {
                            ToolStripMenuItem showItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.RefreshROI),
                                null, new System.EventHandler(RoiRefresh_Click))
                            { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.RefreshROI) };
                            showItem.Enabled = true;
                            showItem.Checked = false;
                            roiMenuItems.Add(showItem);
                        }
                    }

                    //handle delete of clicked ROI
                    if (_clickedAnnotation != null && _clickedAnnotation.IsROI && _roiCanDelete &&
                        !((Roi)_clickedAnnotation).Locked && ((Roi)_clickedAnnotation).PrimaryRoi == null)
                    {
                        // Only unlocked ROIs without a PrimaryRoi, with deletion allowed, reach
                        // this point. The wording switches between measurement-location and ROI
                        // terms with ModalRoiStyle, while the handler stays the same.
                        ContextMenuHelper.ContextMenuItems item = (_annotationContainer.ModalRoiStyle ?
                            ContextMenuHelper.ContextMenuItems.DeleteMeasurementLocation : ContextMenuHelper.ContextMenuItems.DeleteROI);

                        ToolStripMenuItem delItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(item),
                            null, new System.EventHandler(RoiDelete_Click)) { Name = ContextMenuHelper.GetContextMenuKey(item) };
                        delItem.Enabled = true;
                        delItem.Checked = false;
                        roiMenuItems.Add(delItem);
                    }

                    //handle delete of all ROI
                    if (_roiCanDelete && (_roiMode != enROIMode.None) && !_annotationContainer.LockedRoisPresent)
                    {
                        // Delete-all is left out entirely whenever any locked ROI exists, so
                        // locked ROIs cannot be removed through this menu.
                        ContextMenuHelper.ContextMenuItems item = (_annotationContainer.ModalRoiStyle ?
                            ContextMenuHelper.ContextMenuItems.DeleteAllMeasurementLocations : ContextMenuHelper.ContextMenuItems.DeleteAllROIs);

                        ToolStripMenuItem delAllItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(item),
                            null, new System.EventHandler(RoiDeleteAll_Click)) { Name = ContextMenuHelper.GetContextMenuKey(item) };
                        delAllItem.Enabled = _annotationContainer.ROIsPresent;
                        delAllItem.Checked = false;
                        roiMenuItems.Add(delAllItem);
                    }
                }

                //handle duplicate roi
                if (_clickedAnnotation != null && _clickedAnnotation.IsROI && _roiCanDelete &&
                    !((Roi)_clickedAnnotation).Locked && ((Roi)_clickedAnnotation).PrimaryRoi == null && _roiMode != enROIMode.None &&
                    !_parentImageControl.AcquisitionROIStyle)
                {
                    // Duplicate sits outside the ROIsPresent block, so it depends only on the
                    // clicked ROI. The label follows ModalRoiStyle, but the Name always uses the
                    // DuplicateROI key, so a lookup by Name finds it under one key in both styles.
                    ToolStripMenuItem dupItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(_annotationContainer.ModalRoiStyle ?
                        ContextMenuHelper.ContextMenuItems.DuplicateMeasurementLocation : ContextMenuHelper.ContextMenuItems.DuplicateROI),
                        null, new System.EventHandler(RoiDuplicate_Click)) { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DuplicateROI) };
                    // Disabled when the container does not allow another ROI to be added.
                    dupItem.Enabled = _annotationContainer.ROIsPresent && _annotationContainer.AddROIAllowed;
                    dupItem.Checked = false;
                    roiMenuItems.Add(dupItem);

                    //handle duplicate all roi
                    if (!_annotationContainer.LockedRoisPresent)
                    {
                        // Duplicate-all is added only when no locked ROI exists; it is enabled
                        // only when ROIs exist and the container allows duplicating all of them.
                        ToolStripMenuItem dupAllItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(_annotationContainer.ModalRoiStyle ?
                            ContextMenuHelper.ContextMenuItems.DuplicateAllMeasurementLocations : ContextMenuHelper.ContextMenuItems.DuplicateAllROIs),
                            null, new System.EventHandler(RoiDuplicateAll_Click)) { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.DuplicateAllROIs) };
                        dupAllItem.Enabled = _annotationContainer.ROIsPresent && _annotationContainer.DuplicateAllROIsAllowed;
                        dupAllItem.Checked = false;
                        roiMenuItems.Add(dupAllItem);
                    }
                }

                //handle autolocate option for secondary ROI
                if (_clickedAnnotation != null && _clickedAnnotation.IsROI && ((Roi)_clickedAnnotation).PrimaryRoi != null && !_annotationContainer.ModalRoiStyle)
                {
                    // An ROI with a PrimaryRoi is handled as a secondary ROI. Its primary is cast
                    // to StereoRoi, which throws if the primary is some other Roi type, and
                    // auto-locate is offered until AutoLocatedSecondaryRoi is set on the primary.
                    StereoRoi reprojRoi = (StereoRoi)((Roi)_clickedAnnotation).PrimaryRoi;
                    if (reprojRoi != null && !reprojRoi.AutoLocatedSecondaryRoi)
                    {
                        ContextMenuHelper.ContextMenuItems item = ContextMenuHelper.ContextMenuItems.AutoLocate;
                        ToolStripMenuItem autoLocateItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(item),
                            null, new System.EventHandler(SecRoiAutoLocate_Click)) { Name = ContextMenuHelper.GetContextMenuKey(item) };
                        autoLocateItem.Enabled = true;
                        autoLocateItem.Checked = false;
                        roiMenuItems.Add(autoLocateItem);
                    }
                }

                //handle show hidden ROIs
                if (this._annotationContainer.ROIsHidden && this._annotationContainer.AllowRoiUnhide)
                {
                    // Offered only when some ROIs are hidden and the container permits unhiding
                    // them.
                    ToolStripMenuItem showAllItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.ShowHiddenROIs),
                        null, new System.EventHandler(RoiShowHidden_Click))
                    { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.ShowHiddenROIs) };
                    showAllItem.Enabled = this._annotationContainer.ROIsHidden;
                    roiMenuItems.Add(showAllItem);
                }

                //handle virtual sensor ROIs
                if (this._annotationContainer.VirtualSensorsPresent)
                {
                    // Exactly one of show or hide is added, chosen by the current hidden state of
                    // the virtual sensors, so the item acts as a toggle.
                    if (this._annotationContainer.VirtualSensorsHidden)
                    {
                        ToolStripMenuItem showItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.ShowVirtSens),
                            null, new System.EventHandler(this.VirtSensShow_Click))
                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.ShowVirtSens) };
                        showItem.Enabled = true;
                        roiMenuItems.Add(showItem);
                    }
                    else
                    {
                        ToolStripMenuItem hideItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.HideVirtSens),
                            null, new System.EventHandler(this.VirtSensHide_Click))
                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.HideVirtSens) };
                        hideItem.Enabled = true;
                        roiMenuItems.Add(hideItem);
                    }
                }

                //add menu items to context frame
                foreach (ToolStripMenuItem item in roiMenuItems)
                {
                    // ROI items are appended directly, with no separator between them and any
                    // earlier section.
                    this._mnuRightClick.Items.Add(item);
                }

                //handle roi array option (allow when ROI arrays are allowed and modal ROI style is used)
                if (this._allowRoiArray && this._annotationContainer.ModalRoiStyle)
                {
                    // A separator is added only when the menu already has items, so the menu never
                    // starts with one; the later sections follow the same pattern.
                    if (_mnuRightClick.Items.Count > 0)
                        this._mnuRightClick.Items.Add("-");

                    ToolStripMenuItem arrayItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.CreateMeasLocArray),
                        null, new System.EventHandler(this.RoiArray_Click))
                    { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.CreateMeasLocArray) };
                    // Enabled only when at least four more ROIs fit. For example, MaximumROIs 10
                    // with CurrentROICount 7 leaves room for 3 and disables the item, while a
                    // count of 6 leaves room for 4 and enables it.
                    arrayItem.Enabled = (_annotationContainer.MaximumROIs - _annotationContainer.CurrentROICount) >= 4;
                    arrayItem.Checked = false;
                    this._mnuRightClick.Items.Add(arrayItem);
                }
            }

            // handle user context menu item
            if (_userCtxCallback != null)
            {
                // The caller-supplied item is added whenever a callback is registered; its text
                // serves as both label and Name, and UserCtx_Click handles the click.
                if (_mnuRightClick.Items.Count > 0)
                    this._mnuRightClick.Items.Add("-");

                ToolStripMenuItem userItem = new ToolStripMenuItem(_userCtxItemText, null, new System.EventHandler(UserCtx_Click))
                { Name = _userCtxItemText };
                userItem.Enabled = true;
                userItem.Checked = false;
                this._mnuRightClick.Items.Add(userItem);
            }

            //handle max zoom option
            if (_allowMaxZoom)
            {
                // Max zoom is independent of the click location and is added whenever the flag is
                // set.
                if (_mnuRightClick.Items.Count > 0)
                    this._mnuRightClick.Items.Add("-");

                ToolStripMenuItem maxZoomItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.MaxZoom),
                    null, new System.EventHandler(MaxZoom_Click))
                { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.MaxZoom) };
                maxZoomItem.Enabled = true;
                maxZoomItem.Checked = false;
                this._mnuRightClick.Items.Add(maxZoomItem);
            }

            // The clipboard section is suppressed while the parent control reports any create
            // operation or non-annotation edit in progress.
            if (!this._parentImageControl.AnyCreateActive && !this._parentImageControl.NonAnnotationEditActive)
            {
                if (_mnuRightClick.Items.Count > 0)
                    this._mnuRightClick.Items.Add("-");

                // Copy is offered only for a clicked non-ROI annotation.
                if ((_clickedAnnotation != null) && !_clickedAnnotation.IsROI)
                {
                    ToolStripMenuItem copyItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.CopyAnnotation),
                        null, new System.EventHandler(this.CopyAnnot_Click))
                    { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.CopyAnnotation) };
                    copyItem.Enabled = this._annotationContainer.AnnotationsPresent;
                    this._mnuRightClick.Items.Add(copyItem);
                }

                //handle paste annotation
                string res = CanPaste;
                // CanPaste returns null when there is nothing to paste; otherwise its text is
                // appended to the Paste label, for example the Paste text, a space, then that
                // description.
                if (res != null)
                {
                    res = ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.Paste) + " " + res;
                    if (_showPasteOptions)
                    {
                        // With paste options on, this parent item has no click handler and only
                        // opens a submenu; its Name is set from the display text rather than from
                        // the key, unlike the other items.
                        ToolStripMenuItem pasteItem = new ToolStripMenuItem(res);
                        pasteItem.Name = ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.Paste);

                        ToolStripMenuItem pasteClickItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.PasteAtClick),
                            null, new System.EventHandler(this.PasteAtClick_Click))
                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.PasteAtClick) };
                        pasteClickItem.Enabled = true;
                        pasteItem.DropDownItems.Add(pasteClickItem);

                        ToolStripMenuItem pasteOriginalItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.PasteOrig),
                            null, new System.EventHandler(this.PasteOrig_Click))
                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.PasteOrig) };
                        pasteOriginalItem.Enabled = true;
                        pasteItem.DropDownItems.Add(pasteOriginalItem);

                        this._mnuRightClick.Items.Add(pasteItem);
                    }
                    else
                    {
                        // Without paste options, a single item pastes directly at the clicked
                        // point, using the same handler as the submenu's paste-at-click entry.
                        ToolStripMenuItem pasteDirItem = new ToolStripMenuItem(res, null, new System.EventHandler(this.PasteAtClick_Click))
                        { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.Paste) };
                        pasteDirItem.Enabled = true;
                        this._mnuRightClick.Items.Add(pasteDirItem);
                    }

                    //handle clear clipboard item (only show if item in clipboard)
                    ToolStripMenuItem cleRarItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.ClearClipboard),
                        null, new System.EventHandler(this.ClearClipboard_Click))
                    { Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.ClearClipboard) };
                    // Clear clipboard is added only when something can be pasted, because it lives
                    // inside the non-null CanPaste branch.
                    cleRarItem.Enabled = true;
                    this._mnuRightClick.Items.Add(cleRarItem);
                }
            }
        }

        /// <summary>
        /// Handle the cursor readout click
        /// </summary>
        protected void CursorReadout_Click(object sender, EventArgs e)
        {
            // Switches to PixelOnly from any other mode and turns the tooltip off if PixelOnly is
            // already set; for example, ObjectTag goes to PixelOnly, then Off, then PixelOnly
            // again.
            if (_tooltipMode != ToolTipMode.PixelOnly)
                _tooltipMode = ToolTipMode.PixelOnly;
            else _tooltipMode = ToolTipMode.Off;
        }

        /// <summary>
        /// Handle the annotation ID click
        /// </summary>
        protected void AnnotationID_Click(object sender, EventArgs e)
        {
            // Same toggle for ObjectTag: any other mode switches to ObjectTag, and ObjectTag
            // switches to Off.
            if (_tooltipMode != ToolTipMode.ObjectTag)
                _tooltipMode = ToolTipMode.ObjectTag;
            else _tooltipMode = ToolTipMode.Off;
        }

        /// <summary>
        /// Handle the measurement annotation automatic dist/val positioning click
        /// </summary>
        protected void MeasAutoVal_Click(object sender, EventArgs e)
        {
            // Acts on the annotation under the right-click; the menu offers this item only when
            // that annotation is also the active one.
            MeasurementAnnotation measAnt = _clickedAnnotation as MeasurementAnnotation;
            if (measAnt != null)
            {
                // After the flag is set, the control only repaints; unlike the point-edit
                // handlers, it does not call ProcessExternalAnnotationChange.
                measAnt.AutoDisplayPosition = true;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Handle the measurement annotation dist to point
        /// </summary>
        protected void MeasPointDist_Click(object sender, EventArgs e)
        {
            MeasurementAnnotation measAnt = _clickedAnnotation as MeasurementAnnotation;
            // The bounds check keeps handle indices at or above the screen-point count out of
            // PointDistances, since those handles are not point handles; this assumes one distance
            // entry per screen point.
            if (measAnt != null && _clickedAnnotHandle < measAnt.PointsScreen.Length)
            {
                // The dialog starts from the point's current distance. The value is written back
                // only when the dialog returns OK, so Cancel leaves the annotation unchanged.
                PointDistanceDlg pointDistDlg = new PointDistanceDlg(this._annotationContainer, measAnt.PointDistances[_clickedAnnotHandle]);
                if (pointDistDlg.ShowDialog(this) == DialogResult.OK)
                {
                    measAnt.PointDistances[_clickedAnnotHandle] = pointDistDlg.PointDistance;

                    // The container is notified after the write and before the repaint, so it
                    // processes the updated distance.
                    this._annotationContainer.ProcessExternalAnnotationChange();
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// generic annotation rt-clk based - add point
        /// </summary>
        protected void AnnotAddPt_Click(object sender, EventArgs e)
        {
            // The else-if chain below handles only the first cast that succeeds, and nothing
            // happens when the clicked annotation is none of these types.
            PolygonAnnotation polyAnt = _clickedAnnotation as PolygonAnnotation;
            PolylineAnnotation polyAnt2 = _clickedAnnotation as PolylineAnnotation;
            MeasurementAnnotation measAnt = _clickedAnnotation as MeasurementAnnotation;

            //handle polygon annotation
            if (polyAnt != null)
            {
                if (_clickedAnnotLine >= 0)
                {
                    // A copy of the polygon is kept in _origAnnotation before any point is
                    // inserted, so the shape as it was before the edit is available to code that
                    // reads that field.
                    _origAnnotation = polyAnt.Replicate();
                    // The clicked line is resolved to its start point, and the loop looks for the
                    // vertex whose screen position equals it exactly. If the line starts at the
                    // vertex at index 2, the loop stops at i = 2 and calls AddScreenPoint(2,
                    // clicked point).
                    DragLine lineClick = polyAnt.GetLine(_clickedAnnotLine);
                    for (int i = 0; i < polyAnt.NumPoints; i++)
                    {
                        if (polyAnt.PointsScreen[i] == lineClick.StartPoint)
                        {
                            polyAnt.AddScreenPoint(i, new PointF(_clickedScreenPoint.X, _clickedScreenPoint.Y));
                            break;
                        }
                    }
                    // The container is notified even when no vertex matched and nothing was
                    // inserted; the repaint then shows the current shape.
                    this._annotationContainer.ProcessExternalAnnotationChange();
                    this.Invalidate();
                }
            }
            else if (polyAnt2 != null)
            {
                //handle polyline annotation
                if (_clickedAnnotLine >= 0)
                {
                    // The polyline path repeats the polygon steps: snapshot, resolve the clicked
                    // line to its start vertex, insert the point, notify, repaint.
                    _origAnnotation = polyAnt2.Replicate();
                    DragLine lineClick = polyAnt2.GetLine(_clickedAnnotLine);
                    for (int i = 0; i < polyAnt2.NumPoints; i++)
                    {
                        if (polyAnt2.PointsScreen[i] == lineClick.StartPoint)
                        {
                            polyAnt2.AddScreenPoint(i, new PointF(_clickedScreenPoint.X, _clickedScreenPoint.Y));
                            break;
                        }
                    }
                    this._annotationContainer.ProcessExternalAnnotationChange();
                    this.Invalidate();
                }
            }
            else if (measAnt != null)
            {
                //handle measurement annotation
                if (_clickedAnnotLine >= 0)
                {
                    // The measurement path uses the same steps, although the menu built above
                    // never offers this item for a measurement annotation.
                    _origAnnotation = measAnt.Replicate();
                    DragLine lineClick = measAnt.GetLine(_clickedAnnotLine);
                    for (int i = 0; i < measAnt.NumPoints; i++)
                    {
                        if (measAnt.PointsScreen[i] == lineClick.StartPoint)
                        {
                            // The new point is built from the clicked screen coordinates, so it
                            // lands where the user right-clicked, not at the midpoint of the line.
                            measAnt.AddScreenPoint(i, new PointF(_clickedScreenPoint.X, _clickedScreenPoint.Y));
                            break;
                        }
                    }
                    this._annotationContainer.ProcessExternalAnnotationChange();
                    this.Invalidate();
                }
            }
        }
    }
}
