/*
 * Refreshes the annotation properties dialog from the active annotation. It first sorts the
 * annotation into kinds with type tests, hides every attribute panel, then shows and stacks only
 * the panels that kind uses and sizes the form to fit. After layout it copies the annotation's
 * values into the controls and sets each control's enabled and visible state from readOnly, the
 * lock flags and the kind. For scaled grids and plots it rebuilds combo lists from the container's
 * distances, units and ROIs. Where a stored choice is not offered or a cell size does not fit, it
 * writes the replacement back to the annotation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This dialog is used to edit the attributes of a particular annotation. The form hides or shows
    /// edit controls based on the type of annotation.
    /// </summary>
    public partial class AnnotationPropertiesDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Rebuilds the whole dialog state from activeAnnotation. annotChange is read only by the
        /// scaled-grid branch, where it gates rebuilding the grid unit list; other kinds ignore it.
        /// The method throws when a grid ends up with no listed unit, or when a plot annotation
        /// finds the container's ROI list empty.
        /// </summary>
        private void UpdateControls(bool annotChange = false)
        {
            // inUpdate stays true until after ResumeLayout. Both the ROI early exit and the normal
            // end clear it, so every path that returns normally resets it.
            inUpdate = true;
            // Layout is suspended while panels are moved and resized, so the form lays out once at
            // ResumeLayout instead of after each change.
            this.SuspendLayout();

            // Each as-cast yields null for other kinds, and the paired flags record which kinds
            // the annotation matches. More than one flag can be true at once. The order of the
            // if/else chain further down decides which panel set wins.
            Annotation activeAnnot = this.activeAnnotation;
            bool isAnnotationSelected = (activeAnnot != null);
            // isTypeGeomAnnotation gates the fill, angle and touch sizing logic further down.
            ShapeAnnotation geomAnnot = activeAnnot as ShapeAnnotation;
            bool isTypeGeomAnnotation = (geomAnnot != null);
            TextAnnotation textAnnot = activeAnnot as TextAnnotation;
            bool isTypeTextAnnotation = (textAnnot != null);
            DateTimeAnnotation dateTimeAnnot = activeAnnot as DateTimeAnnotation;
            bool isTypeDateTimeAnnotation = (dateTimeAnnot != null);
            LineAnnotation lineAnnot = activeAnnot as LineAnnotation;
            bool isTypeLineAnnotation = (lineAnnot != null);
            bool isTypeRectangleAnnotation = (activeAnnot as RectangleAnnotation != null);
            bool isTypeEllipseAnnotation = (activeAnnot as EllipseAnnotation != null);
            bool isTypePolyAnnotation = (activeAnnot as PolygonAnnotation != null);
            bool isTypePlineAnnotation = (activeAnnot as PolylineAnnotation != null);
            ImageAnnotation imageAnnot = activeAnnot as ImageAnnotation;
            bool isTypeImageAnnotation = (imageAnnot != null);
            ZoomAnnotation zoomAnnot = activeAnnot as ZoomAnnotation;
            bool isTypeZoomAnnotation = (zoomAnnot != null);
            PlotAnnotation plotAnnot = activeAnnot as PlotAnnotation;
            bool isTypePlotAnnotation = (plotAnnot != null);
            // ROI and logo annotations get only a flag, because none of their members are read
            // below.
            bool isTypeRoiAnnotation = (activeAnnot as Roi != null);
            bool isTypeLogoAnnotation = (activeAnnot as LogoAnnotation != null);
            MeasurementAnnotation measAnnot = activeAnnot as MeasurementAnnotation;
            bool isTypeMeasAnnotation = (measAnnot != null);
            MeasDistAnnotation measDistAnnot = activeAnnot as MeasDistAnnotation;
            bool isTypeMeasDistAnnotation = (measDistAnnot != null);
            MeasAngleAnnotation measAngleAnnot = activeAnnot as MeasAngleAnnotation;
            bool isTypeMeasAngleAnnotation = (measAngleAnnot != null);
            ScaledGridAnnotation gridAnnot = activeAnnot as ScaledGridAnnotation;
            bool isTypeScaledGridAnnotation = (gridAnnot != null);

            // each attribute group is hidden by default
            pnlLineText.Visible = false;
            pnlLineWidth.Visible = false;
            pnlArrow.Visible = false;
            pnlFill.Visible = false;
            pnlTransp.Visible = false;
            pnlFont.Visible = false;
            pnlZoom.Visible = false;
            // _pnlTouchZoom is only handled in touch mode, matching the zoom branch below, which
            // shows it only then.
            if(_touchUIMode)
            {
                _pnlTouchZoom.Visible = false;
            }
            pnlMeasUnit.Visible = false;
            pnlGrid.Visible = false;
            pnlAngle.Visible = false;
            pnlDTFormat.Visible = false;
            pnlText.Visible = false;
            pnlAlignment.Visible = false;
            pnlImage.Visible = false;
            pnlAspect.Visible = false;
            pnlRoiPlot.Visible = false;
            pnlDistance.Visible = false;
            pnlHideManLock.Visible = false;
            pnlAdvTools.Visible = false;
            pnlFuture.Visible = false;
            // ROI annotations leave here with every attribute panel hidden. The title and the form
            // height are left as they were, and no control values are copied.
            if(isTypeRoiAnnotation)
            {
                this.ResumeLayout();
                inUpdate = false;
                return;
            }

            // The title is reset on each refresh for every kind except ROI.
            this.Text = Properties.Resources.AnnotationPropertiesTitle;

            // start display of remaining (visible) groups just under previous group
            int dialogHeight = 0;

            // determine the attributes visible according to the type of annotation selected
            if(isTypePlotAnnotation)
            {
                // Each branch places a shown panel at the running offset dialogHeight and then
                // grows the offset by that panel's height. With, say, a 40-pixel panel followed by
                // a 30-pixel one, they land at 0 and 40, and the next panel starts at 70. Plot
                // annotations use only the ROI/plot panel.
                pnlRoiPlot.Visible = true;
                pnlRoiPlot.Location = new Point(0, dialogHeight);
                dialogHeight += pnlRoiPlot.Height;
            }
            else if(isTypeLineAnnotation)
            {
                // Lines get outline color, width and arrow panels, in that order.
                pnlLineText.Visible = true;
                pnlLineText.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineText.Height;
                pnlLineWidth.Visible = true;
                pnlLineWidth.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineWidth.Height;
                pnlArrow.Visible = true;
                pnlArrow.Location = new Point(0, dialogHeight);
                dialogHeight += pnlArrow.Height;
            }
            else if (isTypeTextAnnotation)
            {
                // Date-time annotations take the format panel in place of the free text panel.
                // Both then share the alignment, line color and font panels.
                if (!isTypeDateTimeAnnotation)
                {
                    pnlText.Visible = true;
                    pnlText.Location = new Point(0, dialogHeight);
                    dialogHeight += pnlText.Height;
                }
                else
                {
                    pnlDTFormat.Visible = true;
                    pnlDTFormat.Location = new Point(0, dialogHeight);
                    dialogHeight += pnlDTFormat.Height;
                }

                pnlAlignment.Visible = true;
                pnlAlignment.Location = new Point(0, dialogHeight);
                dialogHeight += pnlAlignment.Height;
                pnlLineText.Visible = true;
                pnlLineText.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineText.Height;
                pnlFont.Visible = true;
                pnlFont.Location = new Point(0, dialogHeight);
                dialogHeight += pnlFont.Height;

                // activeAnnotation is already non-null here because isTypeTextAnnotation was true.
                // The font summary text is refreshed from it.
                if (activeAnnotation != null)
                {
                    TextAnnotation activeAnnotationText = activeAnnotation as TextAnnotation;
                    SetFontText(activeAnnotationText);
                }
            }
            else if ((isTypeRectangleAnnotation && !isTypeScaledGridAnnotation) | isTypeEllipseAnnotation | isTypePolyAnnotation)
            {
                pnlLineText.Visible = true;
                pnlLineText.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineText.Height;
                pnlLineWidth.Visible = true;
                pnlLineWidth.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineWidth.Height;

                // The zoom panel appears only for a zoom annotation that also matched one of this
                // branch's kinds. It is stacked between the width and fill panels, and touch mode
                // swaps in _pnlTouchZoom for pnlZoom.
                if (isTypeZoomAnnotation)
                {
                    if(_touchUIMode)
                    {
                        _pnlTouchZoom.Visible = true;
                        _pnlTouchZoom.Location = new Point(0, dialogHeight);
                        dialogHeight += _pnlTouchZoom.Height;
                    }
                    else
                    {
                        pnlZoom.Visible = true;
                        pnlZoom.Location = new Point(0, dialogHeight);
                        dialogHeight += pnlZoom.Height;
                    }
                }

                pnlFill.Visible = true;
                pnlFill.Location = new Point(0, dialogHeight);
                dialogHeight += pnlFill.Height;
                pnlTransp.Visible = true;
                pnlTransp.Location = new Point(0, dialogHeight);
                dialogHeight += pnlTransp.Height;
            }
            else if (isTypeScaledGridAnnotation)
            {
                // Scaled grids stack outline, width, distance, grid and font panels. The branch
                // then fills the distance list and the unit list, and writes the cell values.
                pnlLineText.Visible = true;
                pnlLineText.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineText.Height;
                pnlLineWidth.Visible = true;
                pnlLineWidth.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineWidth.Height;
                pnlDistance.Visible = true;
                pnlDistance.Location = new Point(0, dialogHeight);
                dialogHeight += pnlDistance.Height;
                pnlGrid.Visible = true;
                pnlGrid.Location = new Point(0, dialogHeight);
                dialogHeight += pnlGrid.Height;
                pnlFont.Visible = true;
                pnlFont.Location = new Point(0, dialogHeight);
                dialogHeight += pnlFont.Height;

                // The grid's font row is shown explicitly here. btnFont's enabled and visible
                // state is computed again further down, with the same result for grids.
                lblFont.Visible = true;
                txtFontValue.Visible = true;
                btnFont.Enabled = !readOnly;
                btnFont.Visible = true;
                SetFontText(gridAnnot);

                //load the available distances into the combo box
                cmbDistance.Items.Clear();
                // Items are DistanceInfo objects, and DisplayMember makes the combo show their
                // DisplayString. SetDisplayString fills that string for the current unit system
                // before each item is added.
                cmbDistance.DisplayMember = "DisplayString";
                DistanceInfo[] distanceArray;
                // When AvailableLocations returns false, the list stays empty and no selection is
                // made.
                if (_annotationContainer.AvailableLocations(out distanceArray))
                {
                    // Two first-match indexes are kept: one by location name, one by distance
                    // amount plus unit, and the name match wins. Example: with entries A, B and C,
                    // where B has the stored name and C the stored amount and unit, B is selected.
                    // With no name match, C is selected. With neither, index -1 clears the
                    // selection and the fallback below picks 0.
                    int matchDistanceName = -1, matchDistanceAmt = -1;
                    for (int i = 0; i < distanceArray.Length; i++)
                    {
                        distanceArray[i].SetDisplayString(_appSettingsShared.UnitSystem);
                        cmbDistance.Items.Add(distanceArray[i]);
                        if (matchDistanceName < 0 && gridAnnot.DistanceName == distanceArray[i].LocationName)
                        {
                            matchDistanceName = i;
                        }
                        if (matchDistanceAmt < 0 && gridAnnot.Distance == distanceArray[i].Distance
                            && gridAnnot.DistanceUnit == distanceArray[i].DistanceUnit)
                        {
                            matchDistanceAmt = i;
                        }
                    }
                    //if possible, set selection to the annotation's stored distance, else selection should be set to the calibrated distance
                    cmbDistance.SelectedIndex = (matchDistanceName >= 0) ? matchDistanceName : matchDistanceAmt;
                    if (cmbDistance.SelectedIndex < 0 && distanceArray.Length > 0)
                    {
                        //if current selection is invalid, setting position 0 which should be most precise unit
                        cmbDistance.SelectedIndex = 0;
                    }
                }
                // The manual checkbox is the inverse of DistanceDetection: checked means detection
                // is off.
                chkManual.Checked = !gridAnnot.DistanceDetection;

                /*** grid controls ***/
                if (annotChange && gridAnnot.IsInitialized)
                {
                    //update based on UnitSystem change if necessary
                    if(_appSettingsShared != null && gridAnnot.UnitSystem != _appSettingsShared.UnitSystem)
                    {
                        // The unit system is switched first, so that the IsUnitValid checks below
                        // test units of the system now in force.
                        gridAnnot.ChangeUnitSystem(_appSettingsShared.UnitSystem);
                    }

                    // The unit list is rebuilt only when annotChange is set and the grid is
                    // initialized; otherwise the items from a previous pass are kept. Only units
                    // the grid accepts are listed: US units for the US system, metric units for
                    // any other value. If _appSettingsShared is null, the list stays empty.
                    cmbGridUnit.Items.Clear();
                    if (_appSettingsShared != null)
                    {
                        if (gridAnnot.UnitSystem == enUnitSystem.US)
                        {
                            if (gridAnnot.IsUnitValid(AmpDisplayUnit.ft))
                            {
                                cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.ft, "ft"));
                            }
                            if (gridAnnot.IsUnitValid(AmpDisplayUnit.inch))
                            {
                                cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.inch, "in"));
                            }
                            if (gridAnnot.IsUnitValid(AmpDisplayUnit.mils))
                            {
                                cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.mils, "mils"));
                            }
                        }
                        else
                        {
                            if (gridAnnot.IsUnitValid(AmpDisplayUnit.m))
                            {
                                cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.m, "m"));
                            }
                            if (gridAnnot.IsUnitValid(AmpDisplayUnit.cm))
                            {
                                cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.cm, "cm"));
                            }
                            if (gridAnnot.IsUnitValid(AmpDisplayUnit.mm))
                            {
                                cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.mm, "mm"));
                            }
                            if (gridAnnot.IsUnitValid(AmpDisplayUnit.um))
                            {
                                //Encoding does not like "\u00B5m", replacing with "um".
                                cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.um, "um"));
                            }
                        }
                    }
                    // An empty list here, whether from no accepted unit or from missing settings,
                    // throws and ends the refresh with that exception.
                    if (cmbGridUnit.Items.Count <= 0)
                    {
                        throw new Exception("AnnotationPropertiesDialog - no valid unit for scaled annotation");
                    }
                }

                //select unit
                int selIndex = -1;
                // The selection follows the grid's GridDisplayUnit. When that unit is not listed,
                // the first item is used, and an empty list leaves -1.
                if (gridAnnot.IsInitialized)
                {
                    for (int i = 0; i < cmbGridUnit.Items.Count; i++)
                    {
                        if (((MeasDispUnitItem)cmbGridUnit.Items[i]).Unit == gridAnnot.GridDisplayUnit)
                        {
                            selIndex = i;
                            break;
                        }
                    }
                    if (selIndex < 0 && cmbGridUnit.Items.Count > 0)
                    {
                        selIndex = 0;
                    }

                    cmbGridUnit.SelectedIndex = selIndex;

                    //get unit range
                    int lower;
                    int upper;
                    // GetUnitRange gives the cell-size range for the grid's display unit. That
                    // range bounds both the X and Y spinners before the image-size limit below may
                    // lower the maximum.
                    gridAnnot.GetUnitRange(gridAnnot.GridDisplayUnit, out lower, out upper);
                    nudXUnits.Properties.MaxValue = upper;
                    nudXUnits.Properties.MinValue = lower;
                    nudYUnits.Properties.MaxValue = upper;
                    nudYUnits.Properties.MinValue = lower;
                }

                //select values
                if (cmbGridUnit.Items.Count > 0 && cmbGridUnit.SelectedIndex >= 0)
                {
                    // Values are written only when a unit is selected, because the pixel
                    // conversion below reads the selected unit.
                    nudRows.Value = gridAnnot.Rows;
                    nudCols.Value = gridAnnot.Cols;
                    nudXUnits.Value = (decimal)gridAnnot.CellWidth;
                    nudYUnits.Value = (decimal)gridAnnot.CellHeight;

                    //calculate max w/h
                    Size parentSize = _annotationContainer.Parent.ImageSize;
                    // pixPerUnit converts one selected display unit into image pixels. The largest
                    // cell that fits is the image extent divided by it, floored. Example: a
                    // 1000-pixel-wide image at 30 pixels per unit gives floor(33.3) = 33. A stored
                    // cell width of 10 stays, CellImagePixelsX becomes 300, and the X spinner
                    // maximum becomes 33.
                    float pixPerUnit = gridAnnot.PixelsPerUnit(((MeasDispUnitItem)cmbGridUnit.Items[cmbGridUnit.SelectedIndex]).Unit);
                    float xMaxCellWidth = pixPerUnit * gridAnnot.CellWidth;
                    gridAnnot.CellImagePixelsX = xMaxCellWidth;
                    float xUnitMax = (float)Math.Floor(parentSize.Width / pixPerUnit);
                    if (nudXUnits.Value > (decimal)xUnitMax)
                    {
                        // The clamp also writes back to the annotation as an int. A stored width
                        // of 40 in the example above becomes 33 in both the spinner and the grid.
                        nudXUnits.Value = (decimal)xUnitMax;
                        gridAnnot.CellWidth = (int)xUnitMax;
                    }
                    nudXUnits.Properties.MaxValue = (decimal)xUnitMax;

                    // The Y axis repeats the X computation, using the image height and CellHeight.
                    float yMaxCellWidth = pixPerUnit * gridAnnot.CellHeight;
                    gridAnnot.CellImagePixelsY = yMaxCellWidth;
                    float yUnitMax = (float)Math.Floor(parentSize.Height / pixPerUnit);
                    if (nudYUnits.Value > (decimal)yUnitMax)
                    {
                        nudYUnits.Value = (decimal)yUnitMax;
                        gridAnnot.CellHeight = (int)yUnitMax;
                    }
                    nudYUnits.Properties.MaxValue = (decimal)yUnitMax;
                }
            }
            else if (isTypePlineAnnotation)
            {
                // Polylines get only the outline color and width panels; no fill panel is shown
                // for them.
                pnlLineText.Visible = true;
                pnlLineText.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineText.Height;
                pnlLineWidth.Visible = true;
                pnlLineWidth.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineWidth.Height;
            }
            else if (isTypeMeasAnnotation)
            {
                // Measurements add a font panel, then a unit panel for distances or an angle panel
                // for angles, each stacked below the previous one.
                pnlLineText.Visible = true;
                pnlLineText.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineText.Height;
                pnlLineWidth.Visible = true;
                pnlLineWidth.Location = new Point(0, dialogHeight);
                dialogHeight += pnlLineWidth.Height;
                pnlFont.Visible = true;
                pnlFont.Location = new Point(0, dialogHeight);
                dialogHeight += pnlFont.Height;

                SetFontText(measAnnot);
                
                if(isTypeMeasDistAnnotation)
                {
                    pnlMeasUnit.Visible = true;
                    pnlMeasUnit.Location = new Point(0, dialogHeight);
                    dialogHeight += pnlMeasUnit.Height;
                }
                if(isTypeMeasAngleAnnotation)
                {
                    pnlAngle.Visible = true;
                    pnlAngle.Location = new Point(0, dialogHeight);
                    dialogHeight += pnlAngle.Height;
                }
            }
            else if (isTypeImageAnnotation)
            {
                // Logo annotations skip the image file panel but keep the aspect-ratio panel.
                if(!isTypeLogoAnnotation)
                {
                    pnlImage.Visible = true;
                    pnlImage.Location = new Point(0, dialogHeight);
                    dialogHeight += pnlImage.Height;
                }
                pnlAspect.Visible = true;
                pnlAspect.Location = new Point(0, dialogHeight);
                dialogHeight += pnlAspect.Height;
            }

            // touch placement arrows
            if(_touchUIMode && !isTypeMeasAnnotation)
            {
                // In touch mode, the placement arrows follow all type panels for every kind except
                // measurements. Sizing through them is on only for geometric shapes that are not
                // text, date-time, polygon or scaled grid. Other kinds get the arrows with sizing
                // turned off.
                _pnlTouchPlacement.SizingEnabled = isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeDateTimeAnnotation && !isTypePolyAnnotation && !isTypeScaledGridAnnotation;
                _pnlTouchPlacement.Visible = true;
                _pnlTouchPlacement.Location = new Point(0, dialogHeight);
                dialogHeight += _pnlTouchPlacement.Height;
            }

            // show advanced controls (idx, lock, hide) only if annotation is selected
            if (showAdvanced && isAnnotationSelected && !this.activeAnnotation.Creating)
            {
                // The advanced panel appears only when showAdvanced is set and the annotation is
                // not still being created. The same test guards the filling of the position, size
                // and lock controls further down.
                pnlAdvTools.Visible = true;
                pnlAdvTools.Location = new Point(0, dialogHeight);
                // After the last panel, dialogHeight is the total height of all shown panels. The
                // form height then adds bordersHeight and a fixed 3 to it.
                dialogHeight += pnlAdvTools.Height;
            }

            // dynamically adjust the dialog height
            this.Height = 3 + bordersHeight + dialogHeight;

            // modify the controls to match the current selection...

            // thickness of line drawn around annotation
            lblLineWidth.Enabled = (!readOnly && isAnnotationSelected && !isTypeTextAnnotation && !isTypeImageAnnotation);
            // Line width is hidden for text and image annotations. For them nudLineWidth keeps its
            // previous value, because the copy below is skipped.
            lblLineWidth.Visible = (isAnnotationSelected && !isTypeTextAnnotation && !isTypeImageAnnotation);
            nudLineWidth.Enabled = (!readOnly && isAnnotationSelected);
            if (isAnnotationSelected && !isTypeTextAnnotation && !isTypeImageAnnotation)
            {
                nudLineWidth.Value = (decimal)activeAnnot.LineWidthImage;
            }
            nudLineWidth.Visible = (isAnnotationSelected && !isTypeTextAnnotation && !isTypeImageAnnotation);

            // drop shadow 
            cbShowShadow.Enabled = (!readOnly && isAnnotationSelected);
            // Shadow controls are shown for any selected kind. With nothing selected they are
            // hidden, and their values are not touched.
            cbShowShadow.Visible = isAnnotationSelected;
            btnShadowColor.Enabled = (!readOnly && isAnnotationSelected);
            btnShadowColor.Visible = isAnnotationSelected;
            nudShadowOffset.Enabled = (!readOnly && isAnnotationSelected);
            nudShadowOffset.Visible = isAnnotationSelected;
            if (isAnnotationSelected)
            {
                // The shadow offset is cast to decimal for the spinner, and the color is shown as
                // the button's back color.
                cbShowShadow.Checked = activeAnnot.ShowShadow;
                nudShadowOffset.Value = (decimal)activeAnnot.ShadowOffset;
                btnShadowColor.BackColor = activeAnnot.ShadowColor;
            }
            lblShadowOffset.Enabled = (!readOnly && isAnnotationSelected);
            lblShadowOffset.Visible = isAnnotationSelected;

            // highlight (duplicate line)
            cbShowHighlight.Enabled = (!readOnly && isAnnotationSelected);
            // The highlight controls follow the same rule as the shadow controls, with their own
            // offset and color.
            cbShowHighlight.Visible = isAnnotationSelected;
            btnHighlightColor.Enabled = (!readOnly && isAnnotationSelected);
            btnHighlightColor.Visible = isAnnotationSelected;
            nudHighlightOffset.Enabled = (!readOnly && isAnnotationSelected);
            nudHighlightOffset.Visible = isAnnotationSelected;
            if (isAnnotationSelected)
            {
                cbShowHighlight.Checked = activeAnnot.ShowHighlight;
                nudHighlightOffset.Value = (decimal)activeAnnot.HighlightOffset;
                btnHighlightColor.BackColor = activeAnnot.HighlightColor;
            }
            lblHighlightOffset.Enabled = (!readOnly && isAnnotationSelected);
            lblHighlightOffset.Visible = isAnnotationSelected;

            if (showAdvanced && isAnnotationSelected && !this.activeAnnotation.Creating)
            {
                // Position and size are hidden for point-list kinds (polygon, polyline,
                // measurement), which get the points button below instead. Size is also hidden for
                // text. The enabled states set here are replaced by the lock-based ones at the end
                // of this block.
                nudLocX.Enabled = (!readOnly && isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                nudLocY.Enabled = (!readOnly && isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                nudWidth.Enabled = (!readOnly && isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation && !isTypeTextAnnotation);
                nudHeight.Enabled = (!readOnly && isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation && !isTypeTextAnnotation);
                nudLocX.Visible = (isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                nudLocY.Visible = (isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                nudWidth.Visible = (isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation && !isTypeTextAnnotation);
                nudHeight.Visible = (isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation && !isTypeTextAnnotation);
                lblCenter.Visible = (isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                lblSize.Visible = (isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                lblX.Visible = (isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                lblY.Visible = (isAnnotationSelected && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);

                // btnPolyPts gets a caption for each point-list kind. Other kinds keep its last
                // caption and have the button hidden.
                if (isTypePolyAnnotation)
                {
                    btnPolyPts.Text = Properties.Resources.PolygonPoints;
                }
                else if (isTypePlineAnnotation)
                {
                    btnPolyPts.Text = Properties.Resources.PolylinePoints;
                }
                else if (isTypeMeasAnnotation)
                {
                    btnPolyPts.Text = Properties.Resources.MeasPoints;
                }
                // The points button stays disabled while _ptsPopup is set.
                btnPolyPts.Enabled = (isTypePolyAnnotation || isTypePlineAnnotation || isTypeMeasAnnotation) && _ptsPopup == null;
                btnPolyPts.Visible = (isTypePolyAnnotation || isTypePlineAnnotation || isTypeMeasAnnotation);
                cbLockAnchor.Visible = isAnnotationSelected;
                cbLockPoints.Visible = isAnnotationSelected;
                // The Enabled values for the angle controls set here are overwritten by the final
                // angle block after the plot section. Only the Visible values set here remain;
                // they hide the angle for distance measurements but not for angle measurements.
                lblAngle.Enabled = (!readOnly && isTypeGeomAnnotation && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                nudAngle.Enabled = (!readOnly && isTypeGeomAnnotation && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasAnnotation);
                lblAngle.Visible = (isAnnotationSelected && isTypeGeomAnnotation && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasDistAnnotation);
                nudAngle.Visible = (isAnnotationSelected && isTypeGeomAnnotation && !isTypePolyAnnotation && !isTypePlineAnnotation && !isTypeMeasDistAnnotation);

                // The lock checkboxes mirror the annotation's LockAnchor and LockPoints flags.
                cbLockAnchor.Checked = activeAnnot.LockAnchor;
                cbLockPoints.Checked = activeAnnot.LockPoints;

                // the labels and values for the geometric annotations' center & size fields
                // depend on the kind of annotation
                if (isTypeLineAnnotation)
                {
                    // For lines, the two spinner pairs hold the start and end points instead of
                    // center and size, and are relabeled to match. With showImageCoords, the
                    // display points are mapped to image coordinates. In both modes the values are
                    // rounded to two decimals.
                    lblCenter.Text = Properties.Resources.AnnotationPropertyStart;
                    lblSize.Text = Properties.Resources.AnnotationPropertyEnd;
                    if (showImageCoords)
                    {
                        PointF startPointInt = (PointF)_annotationContainer.TargetControl.DisplayToImage(lineAnnot.StartPoint);
                        nudLocX.Value = (decimal)Math.Round(startPointInt.X, 2);
                        nudLocY.Value = (decimal)Math.Round(startPointInt.Y, 2);
                    }
                    else
                    {
                        nudLocX.Value = (decimal)Math.Round(lineAnnot.StartPoint.X, 2);
                        nudLocY.Value = (decimal)Math.Round(lineAnnot.StartPoint.Y, 2);
                    }

                    if (showImageCoords)
                    {
                        PointF endPointInt = (PointF)_annotationContainer.TargetControl.DisplayToImage(lineAnnot.EndPoint);
                        nudWidth.Value = (decimal)Math.Round(endPointInt.X, 2);
                        nudHeight.Value = (decimal)Math.Round(endPointInt.Y, 2);
                    }
                    else
                    {
                        nudWidth.Value = (decimal)Math.Round(lineAnnot.EndPoint.X, 2);
                        nudHeight.Value = (decimal)Math.Round(lineAnnot.EndPoint.Y, 2);
                    }
                }
                else
                {
                    // Other kinds show the anchor as their center. In image mode, a stored
                    // AnchorImage is used directly and rounded; without one, the screen anchor is
                    // converted. In screen mode, the anchor is copied unrounded.
                    lblCenter.Text = Properties.Resources.AnnotationPropertyCenter;
                    lblSize.Text = Properties.Resources.AnnotationPropertySize;
                    if (showImageCoords)
                    {
                        if (!activeAnnot.AnchorImage.HasValue)
                        {
                            PointF anchorPointInt = (PointF)_annotationContainer.TargetControl.DisplayToImage(activeAnnot.AnchorScreen);
                            nudLocX.Value = (decimal)Math.Round(anchorPointInt.X, 2);
                            nudLocY.Value = (decimal)Math.Round(anchorPointInt.Y, 2);
                        }
                        else
                        {
                            nudLocX.Value = (decimal)Math.Round(activeAnnot.AnchorImage.Value.X, 2);
                            nudLocY.Value = (decimal)Math.Round(activeAnnot.AnchorImage.Value.Y, 2);
                        }
                    }
                    else
                    {
                        nudLocX.Value = (decimal)activeAnnot.AnchorScreen.X;
                        nudLocY.Value = (decimal)activeAnnot.AnchorScreen.Y;
                    }
                    if (!(isTypeTextAnnotation))
                    {
                        if (showImageCoords)
                        {
                            // The image-space size comes from converting two opposite corners of
                            // the screen box around the anchor and taking absolute differences, so
                            // a mapping that reverses an axis still yields a positive size.
                            // Example: anchor (100, 50), width 40 and height 20 give corners (80,
                            // 40) and (120, 60), which are then converted.
                            PointF topLeftScreen = new PointF(activeAnnot.AnchorScreen.X - activeAnnot.WidthScreen / 2F, activeAnnot.AnchorScreen.Y - activeAnnot.HeightScreen / 2F);
                            PointF botRightScreen = new PointF(activeAnnot.AnchorScreen.X + activeAnnot.WidthScreen / 2F, activeAnnot.AnchorScreen.Y + activeAnnot.HeightScreen / 2F);
                            PointF topLeftInt = (PointF)_annotationContainer.TargetControl.DisplayToImage(topLeftScreen);
                            PointF botRightInt = (PointF)_annotationContainer.TargetControl.DisplayToImage(botRightScreen);
                            float imgWidth = Math.Abs(botRightInt.X - topLeftInt.X);
                            float imgHeight = Math.Abs(botRightInt.Y - topLeftInt.Y);
                            nudWidth.Value = (decimal)Math.Round(imgWidth, 2);
                            nudHeight.Value = (decimal)Math.Round(imgHeight, 2);
                        }
                        else
                        {
                            // In screen mode, width and height are the screen values rounded to
                            // two decimals.
                            nudWidth.Value = (decimal)Math.Round(activeAnnot.WidthScreen, 2);
                            nudHeight.Value = (decimal)Math.Round(activeAnnot.HeightScreen, 2);
                        }
                    }
                    else
                    {
                        // Text annotations show zero size; their size spinners are hidden by the
                        // visibility rules above.
                        nudWidth.Value = 0;
                        nudHeight.Value = 0;
                    }
                }
                // The lock flags and readOnly override the enabled state computed earlier.
                // A locked anchor disables only the position fields. Locked
                // points disable the position and the size fields.
                lblCenter.Enabled = !readOnly && !this.activeAnnotation.LockAnchor && !this.activeAnnotation.LockPoints;
                nudLocX.Enabled = !readOnly && !this.activeAnnotation.LockAnchor && !this.activeAnnotation.LockPoints;
                nudLocY.Enabled = !readOnly && !this.activeAnnotation.LockAnchor && !this.activeAnnotation.LockPoints;
                lblSize.Enabled = !readOnly && !this.activeAnnotation.LockPoints;
                nudWidth.Enabled = !readOnly && !this.activeAnnotation.LockPoints;
                nudHeight.Enabled = !readOnly && !this.activeAnnotation.LockPoints;
            }

            if(isTypePlotAnnotation)
            {
                //enable ROI controls if multiple ROIs and no ROI specified
                lblRoi.Enabled = false;
                cmbRois.Enabled = false;
                lblPlotType.Enabled = false;
                cmbPlotType.Enabled = false;
                lblDirection.Enabled = false;
                cmbDirection.Enabled = false;
                cbTrackPlayback.Enabled = false;
                cbShowConnector.Enabled = false;
                cbShowOvlys.Enabled = false;
                cbShowLegend.Enabled = false;
                // GetROIs supplies the choices. An empty list throws, so a plot annotation is
                // never shown without at least one ROI in the container.
                List<Roi> roiList = _annotationContainer.GetROIs();
                if (roiList.Count <= 0)
                {
                    //No ROIs  
                    throw new Exception("PlotAnnotation instance with empty ROI list");
                }
                else
                {
                    if(plotAnnot.RegionOfInterest == null)
                    {
                        // once the user clicks on the annotation in the viewer the ROI is actually
                        // set to the instance, but the ROI created default has no ROI set
                        plotAnnot.RegionOfInterest = roiList[0];
                    }

                    lblRoi.Enabled = true;
                    cmbRois.Enabled = true;

                    // The ROI list is rebuilt on each pass, the annotation's ROI is reselected,
                    // and that selection is read back as the working ROI. When the read-back is
                    // null, or the ROI has no CalculationContainer, the plot type, direction and
                    // option controls all stay disabled from the reset above.
                    cmbRois.Items.Clear();
                    foreach (Roi roi in roiList)
                    {
                        cmbRois.Items.Add(roi);
                    }
                    cmbRois.SelectedItem = plotAnnot.RegionOfInterest;

                    Roi selectedRoi = this.cmbRois.SelectedItem as Roi;
                    if(selectedRoi != null && selectedRoi.CalculationContainer != null)
                    {
                        //plot type
                        this.lblPlotType.Enabled = true;
                        this.cmbPlotType.Enabled = true;

                        // Each flag records whether the ROI's calculation container holds that
                        // data series. Transient counts only when both the raw and the smoothed
                        // series exist for that axis.
                        bool validWaveformX = (selectedRoi.CalculationContainer.WfrmX != null);
                        bool validWaveformY = (selectedRoi.CalculationContainer.WfrmY != null);
                        bool validWaveformZ = (selectedRoi.CalculationContainer.WfrmZ != null);
                        bool validSpecX = (selectedRoi.CalculationContainer.SpecX != null);
                        bool validSpecY = (selectedRoi.CalculationContainer.SpecY != null);
                        bool validSpecZ = (selectedRoi.CalculationContainer.SpecZ != null);
                        bool validTransX = (selectedRoi.CalculationContainer.TransWfrmX != null && selectedRoi.CalculationContainer.TransSmoothWfrmX != null);
                        bool validTransY = (selectedRoi.CalculationContainer.TransWfrmY != null && selectedRoi.CalculationContainer.TransSmoothWfrmY != null);
                       

                        cmbPlotType.Items.Clear();
                        // The offered plot types follow the available data. Spectrum needs X
                        // spectra, or Y spectra when AllowSpectrumPlots is set. Waveform needs
                        // either waveform, and Orbit needs both plus AllowOrbitPlots. Transient
                        // needs either transient axis, and Path needs both. Example: only WfrmX
                        // and WfrmY present, with orbits allowed, gives Waveform and Orbit.
                        if(validSpecX || (validSpecY && this._annotationContainer.AllowSpectrumPlots))
                        {
                            cmbPlotType.Items.Add("Spectrum");
                        }
                        if(validWaveformX || validWaveformY)
                        {
                            cmbPlotType.Items.Add("Waveform");
                        }
                        if(validWaveformX && validWaveformY && this._annotationContainer.AllowOrbitPlots)
                        {
                            cmbPlotType.Items.Add("Orbit");
                        }
                        if(validTransX || validTransY)
                        {
                            cmbPlotType.Items.Add("Transient");
                        }
                        if(validTransX && validTransY)
                        {
                            cmbPlotType.Items.Add("Path");
                        }

                        // select the current type or pick a type supported by the ROI
                        switch (plotAnnot.PlotType)
                        {
                            // The stored PlotType is selected by its name. Because the list was
                            // just rebuilt, a type that is not offered leaves nothing selected: in
                            // the example, a stored Spectrum finds no item.
                            case PlotType.Spectrum:
                                cmbPlotType.SelectedItem = "Spectrum";
                                break;
                            case PlotType.Waveform:
                                cmbPlotType.SelectedItem = "Waveform";
                                break;
                            case PlotType.Orbit:
                                cmbPlotType.SelectedItem = "Orbit";
                                break;
                            case PlotType.Transient:
                                cmbPlotType.SelectedItem = "Transient";
                                break;
                            case PlotType.Path:
                                cmbPlotType.SelectedItem = "Path";
                                break;
                        }

                        //if the current type is no longer selected in the combo box, the pick the first one in the list
                        if (cmbPlotType.SelectedItem == null && cmbPlotType.Items.Count > 0)
                        {
                            // The first offered type replaces the stored one and is written back
                            // to the annotation, so the dialog can change PlotType without user
                            // input. Continuing the example, Waveform is selected and stored.
                            cmbPlotType.SelectedIndex = 0;
                            switch ((string)cmbPlotType.SelectedItem)
                            {
                                case "Spectrum":
                                    plotAnnot.PlotType = PlotType.Spectrum;
                                    break;
                                case "Waveform":
                                    plotAnnot.PlotType = PlotType.Waveform;
                                    break;
                                case "Orbit":
                                    plotAnnot.PlotType = PlotType.Orbit;
                                    break;
                                case "Transient":
                                    plotAnnot.PlotType = PlotType.Transient;
                                    break;
                                case "Path":
                                    plotAnnot.PlotType = PlotType.Path;
                                    break;
                            }
                        }
                        // plotType is null only when no type could be offered. The direction,
                        // connector, playback and overlay logic below all key off this string.
                        string plotType = (string)cmbPlotType.SelectedItem;

                        //plot direction
                        if(plotType != null && plotType != "Orbit" && plotType != "Path")
                        {
                            // Direction applies only to Spectrum, Waveform and Transient. X and Y
                            // are offered when the chosen type has data on that axis. Z is offered
                            // only for Spectrum and Waveform, since no Z transient series is
                            // checked.
                            this.lblDirection.Enabled = true;
                            this.cmbDirection.Enabled = true;

                            cmbDirection.Items.Clear();
                            if((plotType == "Spectrum" && validSpecX) || (plotType == "Waveform" && validWaveformX) || (plotType == "Transient" && validTransX))
                            {
                                cmbDirection.Items.Add("X");
                            }
                            if((plotType == "Spectrum" && validSpecY) || (plotType == "Waveform" && validWaveformY) || (plotType == "Transient" && validTransY))
                            {
                                cmbDirection.Items.Add("Y");
                            }
                            if((plotType == "Spectrum" && validSpecZ) || (plotType == "Waveform" && validWaveformZ))
                            {
                                cmbDirection.Items.Add("Z");
                            }

                            // select the current direction or pick a direction supported by the ROI
                            switch (plotAnnot.PlotDirection)
                            {
                                // The stored direction is selected by its name, in the same way as
                                // the plot type.
                                case PlotOrientation.X:
                                    cmbDirection.SelectedItem = "X";
                                    break;
                                case PlotOrientation.Y:
                                    cmbDirection.SelectedItem = "Y";
                                    break;
                                case PlotOrientation.Z:
                                    cmbDirection.SelectedItem = "Z";
                                    break;
                            }

                            //if the current direction is no longer selected in the combo box, the pick the first one in the list
                            if (cmbDirection.SelectedItem == null)
                            {
                                // As with the plot type, a direction that is not offered is
                                // replaced by the first item, and that item is written back to
                                // PlotDirection.
                                cmbDirection.SelectedIndex = 0;
                                switch ((string)cmbDirection.SelectedItem)
                                {
                                    case "X":
                                        plotAnnot.PlotDirection = PlotOrientation.X;
                                        break;
                                    case "Y":
                                        plotAnnot.PlotDirection = PlotOrientation.Y;
                                        break;
                                    case "Z":
                                        plotAnnot.PlotDirection = PlotOrientation.Z;
                                        break;
                                }
                            }
                        }

                        // The ROI connector is offered for Spectrum, Waveform and Orbit plots
                        // whose ROI is not a PointROI. In every other case, including a null
                        // plotType, the box is cleared and ShowRoiConnector is reset on the
                        // annotation.
                        if(plotType != "Transient" && plotType != "Path" && plotAnnot.RegionOfInterest != null && plotAnnot.RegionOfInterest.CalculationMode != enROICalculationMode.PointROI)
                        {
                            this.cbShowConnector.Enabled = true;
                            this.cbShowConnector.Checked = (plotAnnot.ShowRoiConnector);
                        }
                        else
                        {
                            this.cbShowConnector.Enabled = false;
                            this.cbShowConnector.Checked = false;
                            // If annot.ShowRoiConnector = true then the plot type is plot vs time and ROI mode is CentroidROI
                            // then the connector is created instead of plot axis. User selects other ROI with pointROI then 
                            // plot is correctly shown under annot pos, but connector still exists when it shouldn't.
                            if (plotAnnot.ShowRoiConnector)
                            {
                                plotAnnot.ShowRoiConnector = false;
                            }

                        }
                            

                        // Playback tracking is offered for every type except Spectrum. For
                        // Spectrum, the box is unchecked and stays disabled from the reset above,
                        // while the annotation's TrackPlayback flag is left as stored.
                        if(plotType == "Orbit" || plotType == "Waveform" || plotType == "Transient" || plotType == "Path")
                        {
                            this.cbTrackPlayback.Enabled = true;
                            this.cbTrackPlayback.Checked = plotAnnot.TrackPlayback;
                        }
                        else
                        {
                           this.cbTrackPlayback.Checked = false;
                        }

                        // Overlays apply to all five types, so the else branch runs only when
                        // plotType is null. The legend box follows the overlay box: it is enabled
                        // only when overlays are checked, and checked only when both overlays and
                        // ShowLegend are on.
                        if (plotType == "Orbit" || plotType == "Path" || plotType == "Transient" || plotType == "Waveform" || plotType == "Spectrum")
                        {
                            this.cbShowOvlys.Enabled = true;
                            this.cbShowOvlys.Checked = plotAnnot.ShowOverlayTraces;

                            this.cbShowLegend.Enabled = this.cbShowOvlys.Checked;
                            this.cbShowLegend.Checked = this.cbShowOvlys.Checked && plotAnnot.ShowLegend;
                        }
                        else
                        {
                            this.cbShowOvlys.Checked = false;
                            this.cbShowLegend.Checked = false;
                        }
                    }
                }

            }

            // This final angle setting overrides the advanced-group values. It uses the geometry's
            // own lock flag and readOnly, and disables the angle for zoom annotations.
            if (isTypeGeomAnnotation)
            {
                lblAngle.Enabled = !readOnly && !geomAnnot.LockPoints && !isTypeRoiAnnotation && !isTypeZoomAnnotation;
                nudAngle.Enabled = !readOnly && !geomAnnot.LockPoints && !isTypeRoiAnnotation && !isTypeZoomAnnotation;
                // The angle is copied for every geometric kind, including kinds whose angle
                // spinner is hidden. Non-geometric kinds show 0.
                nudAngle.Value = (decimal)geomAnnot.Angle;
            }
            else
            {
                lblAngle.Enabled = false;
                nudAngle.Enabled = false;
                nudAngle.Value = 0;
            }

            // then display it's line and fill attributes (not visible for text or image annotation)
            btnLine.Enabled = (!readOnly && !isTypeImageAnnotation);
            // The line color button is hidden for images. Its Enabled ignores the selection, but
            // the button is hidden when nothing is selected.
            btnLine.Visible = (isAnnotationSelected && !isTypeImageAnnotation);
            if (isAnnotationSelected && !isTypeImageAnnotation)
            {
                btnLine.BackColor = activeAnnot.LineColor;
			}
            // Arrow checkboxes exist only for lines and mirror ArrowStart and ArrowEnd.
            cbArrowStart.Enabled = (!readOnly && isTypeLineAnnotation);
            cbArrowStart.Visible = isTypeLineAnnotation;
            cbArrowEnd.Enabled = (!readOnly && isTypeLineAnnotation);
            cbArrowEnd.Visible = isTypeLineAnnotation;
            if (isTypeLineAnnotation)
            {
                cbArrowStart.Checked = lineAnnot.ArrowStart;
                cbArrowEnd.Checked = lineAnnot.ArrowEnd;
            }
            if (isAnnotationSelected && !isTypeImageAnnotation)
            {
                // Lines, polylines, measurements, text, zoom and scaled grids show the fixed
                // labelLine. Other kinds get cbLine, so that outline and fill can be switched
                // independently.
                if (isTypeLineAnnotation || isTypePlineAnnotation || isTypeMeasAnnotation || isTypeTextAnnotation || isTypeZoomAnnotation || isTypeScaledGridAnnotation)
                {
                    //single display for lines
                    this.labelLine.Visible = true;
                    this.cbLine.Visible = false;
                }
                else
                {
                    //individual enable/disable of fill and line
                    cbLine.Visible = true;
                    cbLine.Enabled = !readOnly && !isTypeLineAnnotation && !isTypePlineAnnotation
                        && !isTypeMeasAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation;
                    this.labelLine.Visible = false;
                }
            }
            else
            {
                this.cbLine.Visible = false;
                this.labelLine.Visible = false;
            }
            // cbLine.Checked mirrors ShowLine only for the kinds that show the checkbox. It is set
            // to true for the label kinds and when nothing is selected.
            if (isAnnotationSelected && !isTypeLineAnnotation && !isTypePlineAnnotation
                && !isTypeMeasAnnotation && !isTypeTextAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation)
            {
                cbLine.Checked = this.activeAnnotation.ShowLine;
            }
            else
            {
                cbLine.Checked = true;
            }
            // Fill controls appear only for geometric kinds other than text, image, zoom and
            // scaled grid. The fill checkbox also excludes plots, while the color button and
            // transparency controls do not. The transparency slider and spinner are enabled only
            // when cbFill is checked.
            cbFill.Enabled = (!readOnly && isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && !isTypePlotAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            cbFill.Visible = (isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && !isTypePlotAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            btnFill.Enabled = (!readOnly && isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            btnFill.Visible = (isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            lblFillTransp.Enabled = (!readOnly && isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            lblFillTransp.Visible = (isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            trkFillTransp.Enabled = (!readOnly && isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && cbFill.Checked && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            trkFillTransp.Visible = (isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            nudFillTransp.Enabled = (!readOnly && isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && cbFill.Checked && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);
            nudFillTransp.Visible = (isTypeGeomAnnotation && !isTypeTextAnnotation && !isTypeImageAnnotation && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation);

            if(!_touchUIMode)
            {
                // In desktop mode, the zoom controls on the main form follow the zoom kind. Touch
                // mode leaves them alone and uses the touch zoom panel instead.
                lblZoomPct.Enabled = isTypeZoomAnnotation;
                lblZoomPct.Visible = isTypeZoomAnnotation;
                trkZoomPct.Enabled = isTypeZoomAnnotation;
                trkZoomPct.Visible = isTypeZoomAnnotation;
                nudZoomPct.Enabled = isTypeZoomAnnotation;
                nudZoomPct.Visible = isTypeZoomAnnotation;
                cbZoomConnect.Enabled = isTypeZoomAnnotation;
                cbZoomConnect.Visible = isTypeZoomAnnotation;
            }

            if(isTypeGeomAnnotation && !isTypeScaledGridAnnotation && !isTypeTextAnnotation
                && !isTypeZoomAnnotation && !isTypeScaledGridAnnotation) //isTypeRoiAnnotation doesn't need this
            {
                // Fill settings are copied from the geometric shape, and the transparency is
                // pushed to both slider and spinner so the two agree.
                cbFill.Checked = geomAnnot.ShowFill;
                btnFill.BackColor = geomAnnot.FillColor;
                trkFillTransp.Value = geomAnnot.FillTransparency;
                nudFillTransp.Value = geomAnnot.FillTransparency;
            }
            if(isTypeZoomAnnotation)
            {
                if(_touchUIMode)
                {
                    // ZoomPercent goes to the slider truncated to an int and to the spinner as a
                    // decimal. A zoom of 150.7 therefore puts 150 on the slider and passes 150.7
                    // to the spinner. The same split is used for the desktop controls.
                    _pnlTouchZoom.sldZoomPct.Value = (int)zoomAnnot.ZoomPercent;
                    _pnlTouchZoom.nudZoomPct.Value = (decimal)zoomAnnot.ZoomPercent;
                    _pnlTouchZoom.cbZoomConnect.Checked = zoomAnnot.ShowConnector;
                }
                else
                {
                    trkZoomPct.Value = (int)zoomAnnot.ZoomPercent;
                    nudZoomPct.Value = (decimal)zoomAnnot.ZoomPercent;
                    cbZoomConnect.Checked = zoomAnnot.ShowConnector;
                }
            }
            // The alignment group is enabled and shown only for text kinds.
            gbTxtAlign.Enabled = (!readOnly && isTypeTextAnnotation);
            gbTxtAlign.Visible = isTypeTextAnnotation;

            //enable button if it's supported
            btnFont.Enabled = !readOnly && (isTypeTextAnnotation || isTypeMeasAnnotation || isTypeScaledGridAnnotation);
            btnFont.Visible = isTypeTextAnnotation || isTypeMeasAnnotation || isTypeScaledGridAnnotation;

            if (isTypeTextAnnotation)
            {
                if (isTypeDateTimeAnnotation)
                {
                    // Date-time annotations select their format in cmbDTFormat by the string
                    // DTFormatToString returns for it.
                    cmbDTFormat.SelectedItem = DateTimeAnnotation.DTFormatToString(dateTimeAnnot.Format);
                }
                else if(!_userTextEntry)
                {
                    // Plain text is copied into rtbText unless _userTextEntry is set; in that case
                    // the box keeps its current contents.
                    rtbText.Lines = textAnnot.Lines;
                }
                // Any alignment other than Left or Middle checks the Right button.
                if (textAnnot.Align == TextAnnotation.TextAlign.Left)
                {
                    this.rbTxtLeft.Checked = true;
                }
                else if (textAnnot.Align == TextAnnotation.TextAlign.Middle)
                {
                    this.rbTxtMiddle.Checked = true;
                }
                else
                {
                    this.rbTxtRight.Checked = true;
                }
            }
            if(isTypeMeasAnnotation)
            {
                if (isTypeMeasDistAnnotation)
                {
                    // This uses the same selection rule as the grid unit: the first item matching
                    // DisplayUnit, else the first item, else -1 for an empty list. The list itself
                    // is not built here.
                    int selIndex = -1;
                    for (int i = 0; i < cmbMeasUnit.Items.Count; i++)
                    {
                        if (((MeasDispUnitItem)cmbMeasUnit.Items[i]).Unit == measDistAnnot.DisplayUnit)
                        {
                            selIndex = i;
                            break;
                        }
                    }
                    if (selIndex < 0 && cmbMeasUnit.Items.Count > 0)
                    {
                        selIndex = 0;
                    }

                    cmbMeasUnit.SelectedIndex = selIndex;
                }
                if(isTypeMeasAngleAnnotation)
                {
                    // For angle measurements, rbAcute mirrors ShowAcute; only that radio button is
                    // set here.
                    rbAcute.Checked = measAngleAnnot.ShowAcute;
                }
            }

            if(isTypeImageAnnotation)
            {
                // The file path text is refreshed for every kind that tests as an image
                // annotation, logos included.
                SetImageFileText(imageAnnot.FilePath);
            }
            // The image file button and the aspect-ratio checkbox are enabled and shown only for
            // image kinds, and readOnly disables both.
            btnImage.Enabled = (!readOnly && isTypeImageAnnotation);
            btnImage.Visible = isTypeImageAnnotation;
            cbFixAspect.Enabled = (!readOnly && isTypeImageAnnotation);
            cbFixAspect.Visible = isTypeImageAnnotation;
            if(isTypeImageAnnotation)
            {
                cbFixAspect.Checked = imageAnnot.AspectRatioFixed;
            }

            // Layout resumes and inUpdate clears before the points popup is handled, so the popup
            // is changed outside the update pass.
            this.ResumeLayout();
            inUpdate = false;
            // An open points popup is retargeted to the new annotation for point-list kinds and
            // retitled with btnPolyPts' caption. For any other kind it is closed.
            if(_ptsPopup != null)
            {
                if(isTypePolyAnnotation || isTypePlineAnnotation || isTypeMeasAnnotation)
                {
                    _ptsPopup.Annotation = activeAnnotation;
                    _ptsPopup.Text = this.btnPolyPts.Text;
                }
                else
                {
                    _ptsPopup.Close();
                }
            }
        }
    }
}
