/*
 * Event handlers that apply edits from the annotation properties dialog to the currently active
 * annotation and report each change. Most handlers follow the same steps: they return early while
 * inUpdate is set, cast activeAnnotation to the type they edit, store a Replicate() copy in
 * originalAnnotation, change one property, and call NotifyAnnotationChanged.
 * NotifyAnnotationChanged passes the change to the annotation container and the target control,
 * with both the new and the prior state, and then refreshes the controls through
 * UpdateControls(false). When showImageCoords is set, position and size values are in image
 * coordinates and are converted through the target control before they are stored as display
 * values. The color pickers share custom colors with the application settings, and the dialog's
 * screen position is kept in its preferences.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Shared.Controls.Properties;
using QUAVIREX.Common.Drawing.Annotations;
using ScottPlot;
using SizeF = System.Drawing.SizeF;
using Spline = QUAVIREX.Common.Drawing.Annotations.Spline;

namespace QUAVIREX.Shared.Controls
{
    public partial class AnnotationPropertiesDialog : Form
    {
        #region Methods
        /// <summary>
        /// Opens a font picker for text, measurement or scaled grid annotations and applies the
        /// chosen font. If the picker throws ArgumentException for a font it cannot use, the user
        /// is told, and the continue restarts the loop so the picker opens again. When no exception
        /// occurs, control reaches the break and the loop ends.
        /// </summary>
        private void btnFont_Click(object sender, EventArgs e)
        {
            TextAnnotation textAnnotation = activeAnnotation as TextAnnotation;
            MeasurementAnnotation measAnnotation = activeAnnotation as MeasurementAnnotation;
            ScaledGridAnnotation scaleGridAnnotation = activeAnnotation as ScaledGridAnnotation;

            while (true)
            {
                if (textAnnotation != null)
                {
                    FontDialog fontDlg = new FontDialog();
                    if (textAnnotation != null)
                        fontDlg.Font = textAnnotation.AdjustFont;
                    try
                    {
                        if (fontDlg.ShowDialog() == DialogResult.OK)
                        {
                            // The copy is taken only after the user confirms, so cancelling the
                            // picker leaves originalAnnotation unchanged.
                            originalAnnotation = textAnnotation.Replicate();
                            textAnnotation.AdjustFont = fontDlg.Font;
                            SetFontText(textAnnotation);

                            NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                        }
                    }
                    catch (ArgumentException)
                    {
                        MessageBox.Show(this, "Unsupported font selected. Please choose another font.", "Invalid Font");
                        continue;
                    }
                }
                if (measAnnotation != null)
                {
                    FontDialog fontDlg = new FontDialog();
                    if (measAnnotation != null)
                        fontDlg.Font = measAnnotation.AdjustFont;
                    try
                    {
                        if (fontDlg.ShowDialog() == DialogResult.OK)
                        {
                            originalAnnotation = measAnnotation.Replicate();
                            measAnnotation.AdjustFont = fontDlg.Font;
                            SetFontText(measAnnotation);

                            NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                        }
                    }
                    catch (ArgumentException)
                    {
                        MessageBox.Show(this, "Unsupported font selected. Please choose another font.", "Invalid Font");
                        continue;

                    }
                }
                if (scaleGridAnnotation != null)
                {
                    FontDialog fontDlg = new FontDialog();
                    if (scaleGridAnnotation != null)
                        fontDlg.Font = scaleGridAnnotation.AdjustFont;
                    try
                    {
                        if (fontDlg.ShowDialog() == DialogResult.OK)
                        {
                            originalAnnotation = scaleGridAnnotation.Replicate();
                            scaleGridAnnotation.AdjustFont = fontDlg.Font;
                            SetFontText(scaleGridAnnotation);

                            NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                        }
                    }
                    catch (ArgumentException)
                    {
                        MessageBox.Show(this, "Unsupported font selected. Please choose another font.", "Invalid Font");
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Sets the line color of any annotation type. The color picker starts with the shared
        /// custom colors, and the settings are written back only when the user changed that
        /// palette, so a plain color pick causes no preferences write.
        /// </summary>
        private void btnLine_Click(object sender, EventArgs e)
        {
            Annotation an = activeAnnotation;
            if (an != null)
            {
                ColorDialog clrDlg = new ColorDialog();
                clrDlg.ShowHelp = true;
                clrDlg.Color = an.LineColor;
                if (_appSettingsShared != null)
                    clrDlg.CustomColors = _appSettingsShared.CustomColors;
                if (clrDlg.ShowDialog(this) == DialogResult.OK)
                {
                    originalAnnotation = an.Replicate();
                    an.LineColor = clrDlg.Color;
                    // The button face shows the chosen color so the dialog matches the annotation
                    // without waiting for a refresh.
                    btnLine.BackColor = clrDlg.Color;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                    if (_appSettingsShared != null && !_appSettingsShared.CustomColorsMatch(clrDlg.CustomColors))
                    {
                        _appSettingsShared.CustomColors = clrDlg.CustomColors;
                        _appSettingsShared.WritePreferences();
                    }
                }
            }
        }

        /// <summary>
        /// Fill color works like btnLine_Click but applies only to shape annotations, which are the
        /// only type here with FillColor.
        /// </summary>
        private void btnFill_Click(object sender, EventArgs e)
        {
            ShapeAnnotation shapeAnnotation = activeAnnotation as ShapeAnnotation;
            if (shapeAnnotation != null)
            {
                ColorDialog clrDlg = new ColorDialog();
                clrDlg.ShowHelp = true;
                clrDlg.Color = shapeAnnotation.FillColor;
                if (_appSettingsShared != null)
                    clrDlg.CustomColors = _appSettingsShared.CustomColors;
                if (clrDlg.ShowDialog(this) == DialogResult.OK)
                {
                    originalAnnotation = shapeAnnotation.Replicate();
                    shapeAnnotation.FillColor = clrDlg.Color;
                    btnFill.BackColor = clrDlg.Color;
                    if (_appSettingsShared != null && !_appSettingsShared.CustomColorsMatch(clrDlg.CustomColors))
                    {
                        _appSettingsShared.CustomColors = clrDlg.CustomColors;
                        _appSettingsShared.WritePreferences();
                    }
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
            }
        }

        /// <summary>
        /// Shows or hides the outline of a shape, taking the value from cbLine's checked state.
        /// </summary>
        private void cbBorder_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            ShapeAnnotation shapeAnnotation = activeAnnotation as ShapeAnnotation;
            if (shapeAnnotation != null)
            {
                originalAnnotation = shapeAnnotation.Replicate();
                shapeAnnotation.ShowLine = cbLine.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// The transparency controls are enabled to match the checkbox even when the active
        /// annotation is not a shape, so the dialog stays consistent.
        /// </summary>
        private void cbFill_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            trkFillTransp.Enabled = cbFill.Checked;
            nudFillTransp.Enabled = cbFill.Checked;

            ShapeAnnotation shapeAnnotation = activeAnnotation as ShapeAnnotation;
            if (shapeAnnotation != null)
            {
                originalAnnotation = shapeAnnotation.Replicate();
                shapeAnnotation.ShowFill = cbFill.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Width edits mean different things by type. For a line, the value is the end point's X.
        /// For a shape, it is the shape width. In image mode the value is converted to display
        /// units before it is stored. An ROI is also marked for recalculation afterwards.
        /// </summary>
        private void nudWidth_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            ShapeAnnotation shapeAnnotation = activeAnnotation as ShapeAnnotation;
            LineAnnotation lineAnnotation = activeAnnotation as LineAnnotation;
            ImageAnnotation imageAnnotation = activeAnnotation as ImageAnnotation;
            Roi roi = activeAnnotation as Roi;
            if (lineAnnotation != null)
            {
                originalAnnotation = lineAnnotation.Replicate();
                if (showImageCoords)
                {
                    // For a line in image mode, the end point is mapped to image space, its X is
                    // replaced, and it is mapped back. Only the display X is used, so the end's
                    // display Y stays as it was. Both conversions must return a value, or .Value
                    // throws.
                    PointF? end = _annotationContainer.TargetControl.DisplayToImage(lineAnnotation.EndPoint);
                    PointF endImage = end.Value;
                    endImage.X = (float)nudWidth.Value;
                    PointF? endScreen = _annotationContainer.TargetControl.ImageToDisplay(endImage);
                    PointF endDisplay = endScreen.Value;
                    lineAnnotation.EndPoint = new PointF(endDisplay.X, lineAnnotation.EndPoint.Y);
                }
                else
                {
                    lineAnnotation.EndPoint = new PointF((float)nudWidth.Value, lineAnnotation.EndPoint.Y);
                }
            }
            else if (shapeAnnotation != null)
            {
                originalAnnotation = shapeAnnotation.Replicate();
                float newWidth;
                if (showImageCoords)
                {
                    Annotation ag = activeAnnotation;
                    // A box of the requested image width, centered on the image anchor, is mapped
                    // to the display, and the display width is the distance between its mapped
                    // corners. For example, anchor X 100 with width 40 gives image X 80 and 120;
                    // at a display scale of 2 these become 160 and 240, so newWidth is 80.
                    PointF minImage = new PointF(ag.AnchorImage.Value.X - (float)nudWidth.Value / 2, ag.AnchorImage.Value.Y - ag.HeightImage / 2);
                    PointF maxImage = new PointF(ag.AnchorImage.Value.X + (float)nudWidth.Value / 2, ag.AnchorImage.Value.Y + ag.HeightImage / 2);
                    PointF? minScreen = _annotationContainer.TargetControl.ImageToDisplay(minImage);
                    PointF? maxScreen = _annotationContainer.TargetControl.ImageToDisplay(maxImage);
                    PointF maxDisplay = maxScreen.Value;
                    PointF minDisplay = minScreen.Value;
                    newWidth = Math.Abs(maxDisplay.X - minDisplay.X);
                }
                else
                {
                    newWidth = (float)nudWidth.Value;
                }

                shapeAnnotation.Width = newWidth;
                // With a fixed aspect ratio the height follows the width, height = width /
                // AspectRatio. For example, a width of 80 with a ratio of 2 gives a height of 40.
                if (imageAnnotation != null && imageAnnotation.AspectRatioFixed)
                    shapeAnnotation.Height = newWidth / (float)imageAnnotation.AspectRatio.Value;
            }

            if (lineAnnotation != null || shapeAnnotation != null)
            {
                // CompleteScreenAdjustment runs before the notification, so the listeners see the
                // annotation after the container has processed the new display geometry.
                _annotationContainer.CompleteScreenAdjustment(activeAnnotation);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ResizeAnnotation);
            }
            // ROI statistics depend on the region's extent, so the ROI is marked for recalculation
            // and the controls are refreshed to show the new values.
            if (roi != null)
            {
                roi.SetCalculationNeeded();
                UpdateControls(false);
            }
        }

        /// <summary>
        /// Mirrors nudWidth_ValueChanged for the vertical axis. A line's end point Y is changed, or
        /// a shape's height is changed, and with a fixed aspect ratio the width follows as height *
        /// AspectRatio. For example, a height of 40 with a ratio of 2 gives a width of 80.
        /// </summary>
        private void nudHeight_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            ShapeAnnotation shapeAnnotation = activeAnnotation as ShapeAnnotation;
            LineAnnotation lineAnnotation = activeAnnotation as LineAnnotation;
            ImageAnnotation imageAnnotation = activeAnnotation as ImageAnnotation;
            Roi roi = activeAnnotation as Roi;
            if (lineAnnotation != null)
            {
                originalAnnotation = lineAnnotation.Replicate();
                if (showImageCoords)
                {
                    PointF? end = _annotationContainer.TargetControl.DisplayToImage(lineAnnotation.EndPoint);
                    PointF endImage = end.Value;
                    endImage.Y = (float)nudHeight.Value;
                    PointF? endScreen = _annotationContainer.TargetControl.ImageToDisplay(endImage);
                    PointF endDisplay = endScreen.Value;
                    lineAnnotation.EndPoint = new PointF(lineAnnotation.EndPoint.X, endDisplay.Y);
                }
                else
                {
                    lineAnnotation.EndPoint = new PointF(lineAnnotation.EndPoint.X, (float)nudHeight.Value);
                }
            }
            else if (shapeAnnotation != null)
            {
                originalAnnotation = shapeAnnotation.Replicate();
                float newHeight;
                if (showImageCoords)
                {
                    Annotation ag = activeAnnotation;
                    // This uses the same method as the width case: a box of the requested image
                    // height around the image anchor is mapped to the display, and the Y distance
                    // between its corners becomes the display height.
                    PointF minImage = new PointF(ag.AnchorImage.Value.X - ag.WidthImage / 2, ag.AnchorImage.Value.Y - (float)nudHeight.Value / 2);
                    PointF maxImage = new PointF(ag.AnchorImage.Value.X + ag.WidthImage / 2, ag.AnchorImage.Value.Y + (float)nudHeight.Value / 2);
                    PointF? minScreen = _annotationContainer.TargetControl.ImageToDisplay(minImage);
                    PointF? maxScreen = _annotationContainer.TargetControl.ImageToDisplay(maxImage);
                    PointF maxDisplay = maxScreen.Value;
                    PointF minDisplay = minScreen.Value;
                    newHeight = Math.Abs(maxDisplay.Y - minDisplay.Y);
                }
                else
                {
                    newHeight = (float)nudHeight.Value;
                }

                shapeAnnotation.Height = newHeight;
                if (imageAnnotation != null && imageAnnotation.AspectRatioFixed)
                    shapeAnnotation.Width = newHeight * (float)imageAnnotation.AspectRatio.Value;
            }

            if (lineAnnotation != null || shapeAnnotation != null)
            {
                _annotationContainer.CompleteScreenAdjustment(activeAnnotation);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ResizeAnnotation);
            }
            if (roi != null)
            {
                roi.SetCalculationNeeded();
                UpdateControls(false);
            }
        }

        private void rtbText_TextChanged(object sender, EventArgs e)
        {
            HandleTextChanged((RichTextBox)sender);
        }

        /// <summary>
        /// Copies the rich text box's lines into a text annotation. It is shared so that any
        /// RichTextBox wired to rtbText_TextChanged goes through the same path.
        /// </summary>
        private void HandleTextChanged(RichTextBox rtb)
        {
            if (inUpdate)
                return;

            TextAnnotation textAnnotation = activeAnnotation as TextAnnotation;
            if (textAnnotation != null)
            {
                originalAnnotation = textAnnotation.Replicate();
                // _userTextEntry is true only while this notification runs, so code that the
                // notification calls can tell the change came from typing in the box.
                _userTextEntry = true;

                textAnnotation.Lines = rtb.Lines;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                _userTextEntry = false;
            }
        }

        /// <summary>
        /// Angle changes are reported as MoveAnnotation rather than ChangeAnnotation, the same type
        /// the location handlers use.
        /// </summary>
        private void nudAngle_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            ShapeAnnotation shapeAnnotation = activeAnnotation as ShapeAnnotation;
            if (shapeAnnotation != null)
            {
                originalAnnotation = shapeAnnotation.Replicate();
                shapeAnnotation.Angle = (float)nudAngle.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
            }
        }

        /// <summary>
        /// Turns the arrowhead at a line's start point on or off. Only LineAnnotation has
        /// arrowheads, so other types are ignored.
        /// </summary>
        private void cbArrowStart_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            LineAnnotation lineAnnotation = activeAnnotation as LineAnnotation;
            if (lineAnnotation != null)
            {
                originalAnnotation = lineAnnotation.Replicate();
                lineAnnotation.ArrowStart = cbArrowStart.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        private void cbArrowEnd_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            LineAnnotation lineAnnotation = activeAnnotation as LineAnnotation;
            if (lineAnnotation != null)
            {
                originalAnnotation = lineAnnotation.Replicate();
                lineAnnotation.ArrowEnd = cbArrowEnd.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Sets the horizontal position. For a line, only the start point moves and the end point
        /// stays in place, so the line changes length and angle. For other types, the anchor moves.
        /// In image mode, the new anchor is built from the entered X and the current image Y, then
        /// converted to display coordinates.
        /// </summary>
        private void nudLocX_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi roi = activeAnnotation as Roi;
            Annotation an = activeAnnotation;
            if (an != null)
            {
                originalAnnotation = an.Replicate();
                LineAnnotation lineAnnotation = an as LineAnnotation;
                if (lineAnnotation != null)
                {
                    if (showImageCoords)
                    {
                        PointF? start = _annotationContainer.TargetControl.DisplayToImage(lineAnnotation.StartPoint);
                        PointF startImage = start.Value;
                        startImage.X = (float)nudLocX.Value;
                        PointF? startScreen = _annotationContainer.TargetControl.ImageToDisplay(startImage);
                        PointF startDisplay = startScreen.Value;
                        lineAnnotation.StartPoint = new PointF(startDisplay.X, lineAnnotation.StartPoint.Y);
                    }
                    else
                    {
                        lineAnnotation.StartPoint = new PointF((float)nudLocX.Value, lineAnnotation.StartPoint.Y);
                    }
                }
                else
                {
                    if (showImageCoords)
                    {
                        PointF thisPt = new PointF((float)nudLocX.Value, an.AnchorImage.Value.Y);
                        // AnchorImage must have a value here, and the image-to-display conversion
                        // must return one, or .Value throws.
                        an.AnchorScreen = _annotationContainer.TargetControl.ImageToDisplay(thisPt).Value;
                    }
                    else
                    {
                        an.AnchorScreen = new PointF((float)nudLocX.Value, an.AnchorScreen.Y);
                    }
                }
                _annotationContainer.CompleteScreenAdjustment(an);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
            }
            if (roi != null)
            {
                roi.SetCalculationNeeded();
                UpdateControls(false);
            }
        }

        /// <summary>
        /// Mirrors nudLocX_ValueChanged for the vertical axis. A line's start point Y changes,
        /// while for other types the anchor Y changes and the X is kept.
        /// </summary>
        private void nudLocY_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi roi = activeAnnotation as Roi;
            Annotation an = activeAnnotation;
            if (an != null)
            {
                originalAnnotation = an.Replicate();
                LineAnnotation lineAnnotation = an as LineAnnotation;
                if (lineAnnotation != null)
                {
                    if (showImageCoords)
                    {
                        PointF? start = _annotationContainer.TargetControl.DisplayToImage(lineAnnotation.StartPoint);
                        PointF startImage = start.Value;
                        startImage.Y = (float)nudLocY.Value;
                        PointF? startScreen = _annotationContainer.TargetControl.ImageToDisplay(startImage);
                        PointF startDisplay = startScreen.Value;
                        lineAnnotation.StartPoint = new PointF(lineAnnotation.StartPoint.X, startDisplay.Y);
                    }
                    else
                    {
                        lineAnnotation.StartPoint = new PointF(lineAnnotation.StartPoint.X, (float)nudLocY.Value);
                    }
                }
                else
                {
                    if (showImageCoords)
                    {
                        PointF thisPt = new PointF(an.AnchorImage.Value.X, (float)nudLocY.Value);
                        an.AnchorScreen = _annotationContainer.TargetControl.ImageToDisplay(thisPt).Value;
                    }
                    else
                    {
                        an.AnchorScreen = new PointF(an.AnchorScreen.X, (float)nudLocY.Value);
                    }
                }
                _annotationContainer.CompleteScreenAdjustment(an);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
            }
            if (roi != null)
            {
                roi.SetCalculationNeeded();
                UpdateControls(false);
            }
        }

        /// <summary>
        /// Sends a change to every listener in a fixed order. A plot annotation is resized first
        /// when the action is a resize, ROI rescaling is reported next, then the container and the
        /// target control are told. The target control receives both activeAnnotation and the
        /// originalAnnotation copy. Last, the dialog's controls are refreshed.
        /// </summary>
        protected void NotifyAnnotationChanged(ObjectAction.ObjectActionType type)
        {
            if (activeAnnotation is PlotAnnotation && type == ObjectAction.ObjectActionType.ResizeAnnotation)
            {
                ((PlotAnnotation)activeAnnotation).AdjustPlotSize(true);
            }

            if (type == ObjectAction.ObjectActionType.RescaleROI)
            {
                _annotationContainer.NotifyRoiDataRescaled();
            }
            _annotationContainer.AnnotationPropertiesChanged();
            if (_targetControl != null)
                _targetControl.AnnotationPropertiesChanged(this, type, activeAnnotation, originalAnnotation);
            UpdateControls(false);
        }

        /// <summary>
        /// The current location is saved as the preferred dialog location unless it is the
        /// container's off-screen parking point, so a hidden, parked dialog does not replace the
        /// remembered position. An unchanged location is not written again.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            if (_prefs != null && Location != _annotationContainer.PointOffScreen && Location != _prefs.DialogLocation)
                _prefs.DialogLocation = Location;

            base.OnResizeEnd(e);
        }

        protected override void OnMove(EventArgs e)
        {
            if (_prefs != null && Location != _annotationContainer.PointOffScreen && Location != _prefs.DialogLocation)
                _prefs.DialogLocation = Location;

            base.OnMove(e);
        }

        /// <summary>
        /// The annotation's LineWidthImage setter may store a different value than the one entered.
        /// The value is read back and written into the control when it differs. That write raises
        /// this handler again, which applies the stored value a second time.
        /// </summary>
        private void nudLineWidth_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Annotation an = activeAnnotation;
            if (an != null)
            {
                originalAnnotation = an.Replicate();
                an.LineWidthImage = (float)nudLineWidth.Value;
                if (nudLineWidth.Value != (decimal)an.LineWidthImage)
                {
                    nudLineWidth.Value = (decimal)an.LineWidthImage;
                }
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);  
            }
        }

        /// <summary>
        /// Public entry point for callers that changed the active annotation outside the dialog. It
        /// runs the same screen adjustment and notification that the dialog's own edits use.
        /// </summary>
        public void ExternValueChanged()
        {
            if (activeAnnotation != null)
            {
                _annotationContainer.CompleteScreenAdjustment(activeAnnotation);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }


        /// <summary>
        /// Opens a single non-modal point editor for the active annotation. The button stays
        /// disabled while the editor is open, so a second click cannot open another.
        /// </summary>
        private void btnPolyPts_Click(object sender, EventArgs e)
        {
            if (_ptsPopup == null)
            {
                _ptsPopup = new PolygonPointsDialog(this, _annotationContainer);
                _ptsPopup.FormClosed += _ptsPopup_FormClosed;
                _ptsPopup.ShowImageCoordinates = showImageCoords;
                _ptsPopup.Annotation = activeAnnotation;
                _ptsPopup.Text = btnPolyPts.Text;
                _ptsPopup.Show(this);
            }
            btnPolyPts.Enabled = false;
        }

        /// <summary>
        /// Unsubscribing and clearing _ptsPopup lets the next click create a fresh editor, and the
        /// button is re-enabled.
        /// </summary>
        void _ptsPopup_FormClosed(object sender, FormClosedEventArgs e)
        {
            _ptsPopup.FormClosed -= _ptsPopup_FormClosed;
            _ptsPopup = null;
            btnPolyPts.Enabled = true;
        }

        private void cbShowShadow_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Annotation an = activeAnnotation;
            if (an != null)
            {
                originalAnnotation = an.Replicate();
                an.ShowShadow = cbShowShadow.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Shadow color works like the other color pickers, with the shared custom colors loaded
        /// and written back only when they changed.
        /// </summary>
        private void btnShadowColor_Click(object sender, EventArgs e)
        {
            Annotation an = activeAnnotation;
            if (an != null)
            {
                ColorDialog clrDlg = new ColorDialog();
                clrDlg.AnyColor = true;
                clrDlg.ShowHelp = true;
                clrDlg.Color = an.ShadowColor;
                if (_appSettingsShared != null)
                    clrDlg.CustomColors = _appSettingsShared.CustomColors;
                if (clrDlg.ShowDialog(this) == DialogResult.OK)
                {
                    originalAnnotation = an.Replicate();
                    an.ShadowColor = clrDlg.Color;
                    btnShadowColor.BackColor = an.ShadowColor;
  
                    if (_appSettingsShared != null && !_appSettingsShared.CustomColorsMatch(clrDlg.CustomColors))
                    {
                        _appSettingsShared.CustomColors = clrDlg.CustomColors;
                        _appSettingsShared.WritePreferences();
                    }
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
            }
        }

        /// <summary>
        /// The offset from the numeric control is stored as a float without further checks. Any
        /// limits come from the control's own minimum and maximum.
        /// </summary>
        private void nudShadowOffset_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Annotation an = activeAnnotation;
            if (an != null)
            {
                originalAnnotation = an.Replicate();
                an.ShadowOffset = (float)nudShadowOffset.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        private void cbShowHighlight_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Annotation an = activeAnnotation;
            if (an != null)
            {
                originalAnnotation = an.Replicate();
                an.ShowHighlight = cbShowHighlight.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Highlight color follows the same steps as btnShadowColor_Click.
        /// </summary>
        private void btnHighlightColor_Click(object sender, EventArgs e)
        {
            Annotation an = activeAnnotation;
            if (an != null)
            {
                ColorDialog clrDlg = new ColorDialog();
                clrDlg.AnyColor = true;
                clrDlg.ShowHelp = true;
                clrDlg.Color = an.HighlightColor;
                if (_appSettingsShared != null)
                    clrDlg.CustomColors = _appSettingsShared.CustomColors;
                if (clrDlg.ShowDialog(this) == DialogResult.OK)
                {
                    originalAnnotation = an.Replicate();
                    an.HighlightColor = clrDlg.Color;
                    btnHighlightColor.BackColor = an.HighlightColor;
                    if (_appSettingsShared != null && !_appSettingsShared.CustomColorsMatch(clrDlg.CustomColors))
                    {
                        _appSettingsShared.CustomColors = clrDlg.CustomColors;
                        _appSettingsShared.WritePreferences();
                    }
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
            }
        }

        private void nudHighlightOffset_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Annotation an = activeAnnotation;
            if (an != null)
            {
                originalAnnotation = an.Replicate();
                an.HighlightOffset = (float)nudHighlightOffset.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Switches the active annotation to the entry selected by name. inActivate blocks this
        /// while the list is being set from code. A selection of -1, meaning nothing is selected,
        /// deactivates the current annotation instead.
        /// </summary>
        private void cbActiveAnnot_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!inActivate)
            {
                if (this.cbActiveAnnot.SelectedIndex == -1)
                {
                    _annotationContainer.ActivateAnnotation((Annotation)null);
                    return;
                }
                _annotationContainer.ActivateAnnotation((string)this.cbActiveAnnot.SelectedItem);
            }
        }

        /// <summary>
        /// Closing by the user hides the dialog instead of closing it, so the form can be shown
        /// again. Application exit lets the close go ahead unchanged, and other close reasons pass
        /// through without this handling.
        /// </summary>
        private void AnnotationPropertiesDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (_prefs != null)
                    _prefs.Save();
                // Cancel is set before the validity check. When an invalid annotation must be
                // kept, the early return leaves the dialog open and visible, so the user can
                // finish it.
                e.Cancel = true;
                Annotation annotation = activeAnnotation;
                if (annotation != null && !annotation.IsValid(true))
                {
                    if (annotation.KeepInvalidAnnotation)
                        return;
                    // An invalid annotation that may not be kept is removed before the dialog
                    // hides, so no invalid annotation stays behind once the dialog closes.
                    _annotationContainer.RemoveAnnotation(annotation, true);
                }
                Hide();
                _annotationContainer.ActivateAnnotation((Annotation)null);
            }
        }

        /// <summary>
        /// Sets the owner and z-order and measures the window borders once, then picks the starting
        /// location. It prefers the saved location, then the current one. If the current location
        /// is empty, it places the dialog's right edge at the target's top-right corner. Each
        /// chosen point goes through DisplayPosition.VerifyPosition with the dialog size.
        /// </summary>
        private void AnnotationPropertiesDialog_Load(object sender, EventArgs e)
        {
            Owner = _targetControl.ParentForm;   
          
            TopMost = false;

            _annotationContainer.AssocImageControl.CheckParentForm();
            // bordersHeight is 0 until it has been measured. It is the window height minus the
            // client height, and it is computed only on the first load.
            if (bordersHeight == 0)
            {
                this.bordersHeight = this.Height - this.ClientRectangle.Height;

                UpdateControls(false);
            }
            Point targetPos = _prefs.DialogLocation;
            if (!targetPos.IsEmpty && Location != _prefs.DialogLocation)
            {
                // A saved location is used only when it is not empty and differs from the current
                // one. The check is done so that a position saved while a monitor was attached can
                // be adjusted before use.
                Location = DisplayPosition.VerifyPosition(_prefs.DialogLocation, new Size(this.Width, this.Height));
            }
            else
            {
                targetPos = Location;
                if (targetPos.IsEmpty)
                {
                    // Offsetting by -Width aligns the dialog's right edge with the target's
                    // top-right corner. For example, a corner at X 1200 with a dialog 300 wide
                    // gives X 900.
                    targetPos = _targetControl.TargetTopRight;
                    targetPos.Offset(-this.Width, 0);
                    Location = DisplayPosition.VerifyPosition(targetPos, new Size(this.Width, this.Height));
                }
                else
                {
                    Point verifyPos = DisplayPosition.VerifyPosition(Location, new Size(this.Width, this.Height));
                    if (verifyPos != Location)
                        Location = verifyPos;
                }
            }
        }

        /// <summary>
        /// The trackbar and the numeric box show the same transparency and update each other. Each
        /// handler changes the annotation only when the value differs, and then copies its value to
        /// the other control. That copy raises the other handler, which finds both the annotation
        /// and the controls already equal, so the exchange stops after one round.
        /// </summary>
        private void trkFillTransp_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            ShapeAnnotation shapeAnnotation = activeAnnotation as ShapeAnnotation;
            if (shapeAnnotation != null)
            { 
                if (shapeAnnotation.FillTransparency != trkFillTransp.Value)
                {
                    originalAnnotation = shapeAnnotation.Replicate();
                    shapeAnnotation.FillTransparency = trkFillTransp.Value;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
            }

            if (trkFillTransp.Value != (int) nudFillTransp.Value)
                nudFillTransp.Value = (decimal) trkFillTransp.Value;
        }

        /// <summary>
        /// The numeric box is the other side of the pair with trkFillTransp_ValueChanged. The value
        /// is cast to int before it is compared or stored.
        /// </summary>
        private void nudFillTransp_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            ShapeAnnotation shapeAnnotation = activeAnnotation as ShapeAnnotation;
            if (shapeAnnotation != null)
            {
                if (shapeAnnotation.FillTransparency != (int)nudFillTransp.Value)
                {
                    originalAnnotation = shapeAnnotation.Replicate();
                    shapeAnnotation.FillTransparency = (int)nudFillTransp.Value;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
            }
            if ((int)nudFillTransp.Value != trkFillTransp.Value)
                trkFillTransp.Value = (int) nudFillTransp.Value;
        }

        /// <summary>
        /// Only image annotations have an aspect ratio setting. Turning it on takes effect on the
        /// next width or height edit, which is where AspectRatioFixed is read.
        /// </summary>
        private void cbFixAspect_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            ImageAnnotation imageAnnotation = activeAnnotation as ImageAnnotation;
            if (imageAnnotation != null)
            {
                originalAnnotation = imageAnnotation.Replicate();
                imageAnnotation.AspectRatioFixed = cbFixAspect.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Replaces the bitmap of an image annotation with a file the user selects. SizeImage is
        /// cleared and the file path is stored before PositionAnnotation runs, so the container
        /// positions the annotation with the new bitmap in place. Cancelling the selection changes
        /// nothing.
        /// </summary>
        private void btnImage_Click(object sender, EventArgs e)
        {
            ImageAnnotation imageAnnotation = activeAnnotation as ImageAnnotation;
            if (imageAnnotation != null)
            {
                Bitmap newImage = null;
                string filePath = null;
                if (QUAVIREX.Common.UI.DrawingTools.SelectImage(this, out newImage, out filePath))
                {
                    originalAnnotation = imageAnnotation.Replicate();
                    imageAnnotation.Image = newImage;
                    imageAnnotation.SizeImage = null;
                    imageAnnotation.FilePath = filePath;
                    _annotationContainer.PositionAnnotation(imageAnnotation);
                    SetImageFileText(filePath);
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
            }
        }

        /// <summary>
        /// Finds the deepest focused control and reports whether it takes text input. A TextBox,
        /// RichTextBox or any UpDownBase such as a NumericUpDown counts as text input, so the key
        /// handler leaves keys like Delete and the arrows to that control.
        /// </summary>
        protected void CheckFocus(out Control focusedControl, out bool focusedText)
        {
            focusedControl = null;
            focusedText = false;
            // This walks down from the top-level control that holds the focus, taking at each
            // level the child that contains it. A container that has focus itself while also having
            // children ends the walk there.
            for (int i = 0; i < Controls.Count; ++i)
            {
                Control c = Controls[i];
                if (c.ContainsFocus)
                {
                    while (c.Controls.Count > 0)
                    {
                        Control parent = c;
                        for (int j = 0; j < c.Controls.Count; ++j)
                        {
                            Control c2 = c.Controls[j];
                            if (c2.ContainsFocus)
                            {
                                c = c2;
                                break;
                            }
                        }
                        if (c == parent) break;
                    }
                    focusedControl = c;
                    break;
                }
            }
            if (focusedControl != null)
            {
                if (focusedControl is TextBox || focusedControl is RichTextBox || focusedControl is UpDownBase)
                    focusedText = true;
            }
        }

        /// <summary>
        /// Keyboard shortcuts for the active annotation. Delete removes it and the arrow keys nudge
        /// it, but both only when no text-entry control has focus. Shift+Alt+F and Shift+Alt+B
        /// bring it to the front or send it to the back. H without modifiers toggles the hidden
        /// checkbox for ROIs.
        /// </summary>
        public void AnnotationPropertiesDialog_KeyDown(object sender, KeyEventArgs e)
        {
            Control ctrl;
            bool isTextEntryFocused;
            CheckFocus(out ctrl, out isTextEntryFocused);

            if (!isTextEntryFocused && e.KeyCode == Keys.Delete && activeAnnotation != null)
            {
                // A locked ROI ends the whole handler here, so none of the later shortcuts run for
                // that key press. Unlocked ROIs need a Yes in the prompt, while other annotations
                // are removed without asking.
                if (activeAnnotation is Roi)
                {
                    if (((Roi)activeAnnotation).Locked)
                        return;
                    string title = Resources.RoiDeletePromptCaption;
                    if (MessageBox.Show(Resources.RoiDeleteSelectedPrompt, title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        _annotationContainer.RemoveROI((Roi)activeAnnotation, true);
                    }
                }
                else
                {
                    _annotationContainer.RemoveAnnotation(activeAnnotation, true);
                }
                // The notification runs after any Delete on an annotation, including when the user
                // answered No to the ROI prompt.
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                e.Handled = true;
            }

            if (!isTextEntryFocused)
            {
                if (activeAnnotation != null)
                {
                    if (e.KeyCode == Keys.Left ||
                       e.KeyCode == Keys.Right ||
                       e.KeyCode == Keys.Up ||
                       e.KeyCode == Keys.Down)
                    {
                        NudgeAnnotation(e.KeyCode);
                        e.Handled = true;
                    }
                }
            }

            // SuppressKeyPress stops the letter from also reaching the focused control as a
            // character.
            if (e.Modifiers == (Keys.Shift | Keys.Alt))
            {
                if (activeAnnotation != null)
                {
                    if (e.KeyCode == Keys.F)
                    {
                        _annotationContainer.BringAnnotationToFront(activeAnnotation);
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                    }
                    else if (e.KeyCode == Keys.B)
                    {
                        _annotationContainer.SendAnnotationToBack(activeAnnotation);
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                    }
                }
            }

            if (e.Modifiers == 0 && e.KeyCode == Keys.H)
            {
                if (activeAnnotation is Roi)
                    chkHidden.Checked = !chkHidden.Checked;
            }
        }


        /// <summary>
        /// Tells the container whether the properties editor is showing, so it stays in step with
        /// Show and Hide.
        /// </summary>
        private void AnnotationPropertiesDialog_VisibleChanged(object sender, EventArgs e)
        {
            _annotationContainer.AnnotPropsEditActive = Visible;
        }

        /// <summary>
        /// Binds a plot annotation to the ROI chosen in the list. The selected item must be a Roi
        /// or null, or the cast throws. Unlike most handlers here, it takes no snapshot and sends
        /// no notification; it only refreshes the controls, and only when the ROI actually changed.
        /// </summary>
        private void cmbRois_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            PlotAnnotation pltAnnot = activeAnnotation as PlotAnnotation;
            if (pltAnnot != null)
            {
                Roi roi = (Roi)cmbRois.SelectedItem;
                if (pltAnnot.RegionOfInterest != roi)
                {
                    pltAnnot.RegionOfInterest = roi;
                    UpdateControls(false);
                }
            }
        }


        #endregion
    }
}
