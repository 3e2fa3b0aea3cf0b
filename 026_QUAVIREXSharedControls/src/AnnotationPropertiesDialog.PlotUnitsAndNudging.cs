/*
 * Event handlers of the annotation properties form that carry edits from its controls onto the
 * active annotation and publish the result. Each handler first checks the runtime type of
 * activeAnnotation and acts only when it matches. It then writes the new value and either
 * refreshes the form with UpdateControls(false) or raises NotifyAnnotationChanged with
 * ChangeAnnotation or RescaleGrid. Most combo and radio handlers return early while inUpdate is
 * set. Arrow keys reach the annotation through ArrowNudgeHelper, which calls back into
 * DoNudgeAnnotation, and both sides lock on the same helper instance. SetupForTouch rearranges
 * every panel with fixed pixel positions for touch use.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using H = QUAVIREX.Common.Helpers;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using static QUAVIREX.Shared.Controls.AnnotationContainer;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This form publishes the characteristics of a selected annotation and provides edit controls to allow editing them
    /// </summary>
    public partial class AnnotationPropertiesDialog : Form
    {
        /// <summary>
        /// The Properties combo box for plot type was changed
        /// </summary>
        private void cmbPlotType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While inUpdate is set this handler does nothing, so selection changes made during
            // that time are not written to the annotation.
            if (inUpdate)
                return;

            if (activeAnnotation is PlotAnnotation pa)
            {
                // Any text not matched below, including a null selection, leaves Unknown, and
                // Unknown is then stored if the annotation differs.
                PlotType plottype = PlotType.Unknown;
                var item = (string)cmbPlotType.SelectedItem;
                if (item == "Spectrum")
                {
                    plottype = PlotType.Spectrum;
                }
                else if (item == "Waveform")
                {
                    plottype = PlotType.Waveform;
                }
                else if (item == "Orbit")
                {
                    plottype = PlotType.Orbit;
                }
                else if (item == "Transient")
                {
                    plottype = PlotType.Transient;
                }
                else if (item == "Path")
                {
                    plottype = PlotType.Path;
                }

                // Writing and refreshing happen only on a real change, so reselecting the current
                // plot type costs nothing.
                if (pa.PlotType != plottype)
                {
                    pa.PlotType = plottype;
                    UpdateControls(false);
                }
            }
        }

        /// <summary>
        /// The Properties combo box for direction type was changed
        /// </summary>
        private void cmbDirection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            if (activeAnnotation is PlotAnnotation pa)
            {
                PlotOrientation orientation = PlotOrientation.Unspecified;
                // Direction is read from the combo only for Spectrum, Waveform and Transient
                // plots. For Orbit, Path or Unknown, orientation stays Unspecified and replaces
                // any direction stored before.
                if (pa.PlotType == PlotType.Spectrum || pa.PlotType == PlotType.Waveform || pa.PlotType == PlotType.Transient)
                {
                    var item = (string)cmbDirection.SelectedItem;
                    if (item == "X")
                    {
                        orientation = PlotOrientation.X;
                    }
                    else if (item == "Y")
                    {
                        orientation = PlotOrientation.Y;
                    }
                    else if (item == "Z")
                    {
                        orientation = PlotOrientation.Z;
                    }
                }

                if (pa.PlotDirection != orientation)
                {
                    pa.PlotDirection = orientation;
                    UpdateControls(false);
                }
            }
        }

        /// <summary>
        /// Unlike the combo handlers, these checkbox handlers do not consult inUpdate. They copy
        /// Checked straight onto the plot annotation and refresh the controls.
        /// </summary>
        private void cbTrackPlayback_CheckedChanged(object sender, EventArgs e)
        {
            if (activeAnnotation is PlotAnnotation pa)
            {
                pa.TrackPlayback = cbTrackPlayback.Checked;
                UpdateControls(false); 
            }
        }

        private void cbShowOvlys_CheckedChanged(object sender, EventArgs e)
        {
            if (activeAnnotation is PlotAnnotation pa)
            {
                pa.ShowOverlayTraces = cbShowOvlys.Checked;
                UpdateControls(false);
            }
        }

        private void cbShowLegend_CheckedChanged(object sender, EventArgs e)
        {
            if (activeAnnotation is PlotAnnotation pa)
            {
                pa.ShowLegend = cbShowLegend.Checked;
                UpdateControls(false);
            }
        }

        private void cbShowConnector_CheckedChanged(object sender, EventArgs e)
        {
            if (activeAnnotation is PlotAnnotation pa)
            {
                pa.ShowRoiConnector = cbShowConnector.Checked;
                UpdateControls(false);
            }
        }

        /// <summary>
        /// Builds "family style size" from the annotation's AdjustFont, with the size rounded to a
        /// whole number, so an Arial Bold 12.4 font shows as "Arial Bold 12". Other annotation
        /// types leave the text box as it was.
        /// </summary>
        private void SetFontText(Annotation a)
        {
            if (a is TextAnnotation ta)
            {
                txtFontValue.Text = ta.AdjustFont.FontFamily.Name.ToString() + " " +
                    ta.AdjustFont.Style.ToString() + " " +
                    (Math.Round(ta.AdjustFont.Size).ToString("#.#"));

            }
            else if (a is MeasurementAnnotation ma)
            {
                txtFontValue.Text = ma.AdjustFont.FontFamily.Name.ToString() + " " +
                    ma.AdjustFont.Style.ToString() + " " +
                    (Math.Round(ma.AdjustFont.Size).ToString("#.#"));
            }
            else if (a is ScaledGridAnnotation sg)
            {
                txtFontValue.Text = sg.AdjustFont.FontFamily.Name.ToString() + " " +
                    sg.AdjustFont.Style.ToString() + " " +
                    (Math.Round(sg.AdjustFont.Size).ToString("#.#"));

            }
        }

        private void SetImageFileText(string filepath)
        {
            // A null or empty path clears the label and skips the measuring below.
            if (string.IsNullOrEmpty(filepath))
            {
                lblImageVal.Text = string.Empty;
                return;
            }
            
            // Only the file name is shown; the directory part is dropped.
            string name = Path.GetFileName(filepath);
            string label = string.Empty;

            // The Graphics object is used only for MeasureString with the label's font, and it is
            // disposed when the loop finishes.
            using (Graphics g = this.CreateGraphics())
            {
                // Characters are dropped from the end one at a time until the prefix measures
                // narrower than the label. "..." is added only when at least one character was
                // dropped. If even one character does not fit, the loop ends holding just the
                // first character, with no "...".
                for (int i = 0; i < name.Length; i++)
                {
                    int length = name.Length - i;
                    label = name.Substring(0, length);
                    if (g.MeasureString(label, lblImageVal.Font).Width < lblImageVal.Width)
                    {
                        if (i > 0)
                            label += "...";
                        break;
                    }
                }
            }

            lblImageVal.Text = label;
        }
        /// <summary>
        /// Whichever radio button raised the event, the alignment is read from the whole group.
        /// When neither Left nor Middle is checked, the alignment falls to Right.
        /// </summary>
        private void rbTxtAlign_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            if (activeAnnotation is TextAnnotation ta)
            {
                // The annotation is copied into originalAnnotation before the alignment changes,
                // so the state before this edit is kept.
                originalAnnotation = ta.Replicate();

                if (rbTxtLeft.Checked)
                {
                    ta.Align = TextAnnotation.TextAlign.Left;
                }
                else if (rbTxtMiddle.Checked)
                {
                    ta.Align = TextAnnotation.TextAlign.Middle;
                }
                else
                {
                    ta.Align = TextAnnotation.TextAlign.Right;
                }

                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// A distance choice resets the grid through SetDistanceInfo and is published as
        /// RescaleGrid rather than ChangeAnnotation.
        /// </summary>
        private void cmbDistance_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            if (activeAnnotation is ScaledGridAnnotation sga
                && cmbDistance.SelectedItem != null)
            {
                var di = (DistanceInfo)cmbDistance.SelectedItem;
                sga.SetDistanceInfo(di, 0);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.RescaleGrid);
            }
        }

        private void cmbGridUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            if (activeAnnotation is ScaledGridAnnotation sga
                && cmbGridUnit.SelectedItem != null)
            {
                var mdui = (MeasDispUnitItem)cmbGridUnit.SelectedItem;
                // Changing to a different unit converts the current X and Y cell counts from the
                // old unit to the new one. Choosing the same unit does nothing.
                if (mdui != null
                    && sga.GridDisplayUnit != mdui.Unit)
                {
                    double v = (double)nudXUnits.Value;
                    var nx = H.ConvertValue(sga.GridDisplayUnit, v, mdui.Unit);
                    // Math.Round uses banker's rounding and the result is then raised to at least
                    // 1. A converted value of 0.3 becomes 1, 2.5 becomes 2 and 3.5 becomes 4.
                    nx = Math.Round(nx);
                    if (nx < 1)
                        nx = 1;
                    nudXUnits.Value = (decimal)nx;

                    v = (double)nudYUnits.Value;
                    var ny = H.ConvertValue(sga.GridDisplayUnit, v, mdui.Unit);
                    ny = Math.Round(ny);
                    if (ny < 1)
                        ny = 1;
                    nudYUnits.Value = (decimal)ny;

                    // The cell size is set from the integers read back from the editors before
                    // GridDisplayUnit changes, so the counts are already expressed in the new
                    // unit.
                    sga.SetCellWdHt((int)nudXUnits.Value, (int)nudYUnits.Value);
                    sga.GridDisplayUnit = mdui.Unit;
                    // The editors take the new unit's allowed range only after their values were
                    // written under the old range.
                    sga.GetUnitRange(mdui.Unit, out int min, out int max);
                    nudXUnits.Properties.MaxValue = max;
                    nudXUnits.Properties.MinValue = min;
                    nudYUnits.Properties.MaxValue = max;
                    nudYUnits.Properties.MinValue = min;
                    // If a value no longer equals nx or ny after the new limits are applied, the
                    // value is written again so that the displayed value matches the converted
                    // one.
                    if (nudXUnits.Value != (decimal)nx)
                        nudXUnits.Value = (decimal)nx;
                    if (nudYUnits.Value != (decimal)ny)
                        nudYUnits.Value = (decimal)ny;

                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.RescaleGrid);
                }
            }
        }

        /// <summary>
        /// Change the datetime format when format is selected in the combo box
        /// </summary>
        private void cmbDTFormat_SelectedValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            if (activeAnnotation is DateTimeAnnotation dta
                && cmbDTFormat.SelectedItem != null)
            {
                var item = (string)cmbDTFormat.SelectedItem;
                if  (item != null)
                {
                    // StringToDTFormat returns null for text it does not recognise. In that case
                    // the format stays unchanged, but the change notification below is still
                    // raised.
                    DateTimeAnnotation.DateTimeFormat? fmt = DateTimeAnnotation.StringToDTFormat(item);
                    if (fmt != null)
                        dta.Format = fmt.Value;
                }

                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        private void cmbMeasUnit_SelectedValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            // Only distance measurements take a display unit; the chosen MeasDispUnitItem carries
            // the unit value.
            if (activeAnnotation is MeasDistAnnotation pa
                && cmbMeasUnit.SelectedItem != null)
            {
                var item = (MeasDispUnitItem)cmbMeasUnit.SelectedItem;
                if (item != null)
                    pa.DisplayUnit = item.Unit;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }
        
        private void chkLocked_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            // Locked and Hidden exist only on ROIs, so these checkboxes have no effect for other
            // annotation types.
            if (activeAnnotation is Roi roi)
            {
                roi.Locked = chkLocked.Checked;

                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        private void chkHidden_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            if (activeAnnotation is Roi roi)
            {
                roi.Hidden = chkHidden.Checked;

                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Intercept keys so that we can move the selected annotation about with them
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Not if the user is doing a keyboard cursor move inside a text box
            CheckFocus(out Control focussedControl, out bool arrowPressAvailable);
            // When CheckFocus reports that the focused control can use arrow keys itself, the key
            // goes through normal processing untouched.
            if (!arrowPressAvailable)
            {
                if (activeAnnotation != null)
                {
                    // keyData includes modifier flags, so only bare arrow keys match here.
                    // Shift+Left, for example, falls through to base processing.
                    switch (keyData)
                    {
                        case Keys.Left:
                        case Keys.Right:
                        case Keys.Up:
                        case Keys.Down:
                            NudgeAnnotation(keyData);
                            // Returning true marks the key as handled, so the focused control
                            // never sees the arrow.
                            return true;
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Perform the input keypress in a task that accounts for auto repeat (user holding key down)
        /// </summary>
        protected void NudgeAnnotation(Keys keyData)
        {
            // The helper is created on the first nudge with DoNudgeAnnotation as its callback, and
            // the same instance is reused for every later key.
            if (_nudgeHelper == null)
                _nudgeHelper = new ArrowNudgeHelper(_logger, DoNudgeAnnotation);

            // The lock here pairs with the lock around DoNudgeComplete in DoNudgeAnnotation, so
            // key hits and completion reports do not interleave on the helper.
            lock (_nudgeHelper)
            {
                _nudgeHelper.NudgeKeyHit(keyData);
            }
        }

        /// <summary>
        /// Check if the point is usable
        /// </summary>
        protected bool IsValidImagePoint(PointF ptDsp)
        {
            // DisplayToImage returns no value when the display point has no image position, and
            // such a point is rejected.
            var img = _targetControl.DisplayToImage(ptDsp);
            if (!img.HasValue)
                return false;
            if (img.Value.X < 0 || img.Value.Y < 0)
                return false;

            var sz = (SizeF)_targetControl.ImageSize;
            // The bounds are inclusive. On a 640x480 image, X = 640 passes but X = 640.5 fails.
            if (img.Value.X > sz.Width || img.Value.Y > sz.Height)
                return false;

            return true;
        }

        /// <summary>
        /// Execute the nudge of the annotation in the control in a task
        /// </summary>
        private void DoNudgeAnnotation(float dx, float dy)
        {
            // Any exception raised while moving is discarded, and execution always continues to
            // DoNudgeComplete, so the helper is told the nudge finished even when nothing moved.
            try
            {
                // Shift all the points
                var pgAnn = activeAnnotation as PolygonAnnotation;
                var plAnn = activeAnnotation as PolylineAnnotation;

                PointF ptDsp;

                // We test a representative point to see if it is still on the image.
                if (pgAnn != null)
                    ptDsp = pgAnn.AveragePointScreen;
                else if (plAnn != null)
                    ptDsp = plAnn.AveragePointScreen;
                else
                    ptDsp = activeAnnotation.AnchorScreen;

                // The representative point is shifted by the step and tested first. If it would
                // leave the image, the annotation is left exactly as it was.
                var ptTest = new PointF(ptDsp.X + dx, ptDsp.Y + dy);
                if (IsValidImagePoint(ptTest))
                {
                    // The move itself is applied to the anchor, even for shapes whose test used
                    // the average point.
                    ptDsp = new PointF(activeAnnotation.AnchorScreen.X + dx, activeAnnotation.AnchorScreen.Y + dy);

                    // A copy taken before any coordinate changes keeps the pre-move state in
                    // originalAnnotation.
                    originalAnnotation = activeAnnotation.Replicate();

                    activeAnnotation.AnchorScreen = ptDsp;

                    // Polygons also shift all the other points
                    if (pgAnn != null)
                    {
                        // Every vertex gets the same offset as the anchor, so the shape moves
                        // without distorting.
                        for (int i = 0; i < pgAnn.PointsScreen.Length; i++)
                        {
                            pgAnn.PointsScreen[i] = new PointF(pgAnn.PointsScreen[i].X + dx, pgAnn.PointsScreen[i].Y + dy);
                        }
                    }
                    // Polylines also shift all the other points
                    if (plAnn != null)
                    {
                        for (int i = 0; i < plAnn.PointsScreen.Length; i++)
                        {
                            plAnn.PointsScreen[i] = new PointF(plAnn.PointsScreen[i].X + dx, plAnn.PointsScreen[i].Y + dy);
                        }
                    }

                    // The container is told the screen adjustment is complete once all screen
                    // points have moved.
                    _annotationContainer.CompleteScreenAdjustment(activeAnnotation);
                    // Invoke runs the ROI flag update and the notification on the form's own
                    // thread and waits until they have finished.
                    this.Invoke(new Action(() => 
                    {
                        if (activeAnnotation.IsROI)
                            ((Roi)activeAnnotation).Volatile = true;
                        NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                    }));
                }
            }
            catch (Exception)
            {
            }

            lock (_nudgeHelper)
            {
                _nudgeHelper.DoNudgeComplete();
            }
        }

        private void chkImageCoords_CheckedChanged(object sender, EventArgs e)
        {
            // Runs regardless of inUpdate. The flag drives UpdateControls and, when the points
            // popup exists, its coordinate display too.
            showImageCoords = chkImageCoords.Checked;
            UpdateControls(false);
            if (_ptsPopup != null)
            {
                _ptsPopup.ShowImageCoordinates = showImageCoords;
            }
        }

        /// <summary>
        /// Set Preferences
        /// </summary>
        /// <param name="appSettingsShared"></param>
        public void SetSharedPreferences(AppSettingsShared appSettingsShared)
        {
            // The measurement unit list is rebuilt from scratch each time and always starts with
            // Auto.
            _appSettingsShared = appSettingsShared;

            cmbMeasUnit.Items.Clear();
            cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Auto, "Auto"));
            if (_appSettingsShared != null)
            {
                // Imperial gets ft, in and mils. Any other unit system gets m, cm, mm and um. A
                // null settings object leaves Auto as the only entry.
                if (_appSettingsShared.UnitSystem == enUnitSystem.Imperial)
                {
                    cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Foot, "ft"));
                    cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Inch, "in"));
                    cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Mil, "mils"));
                }
                else
                {
                    cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Meter, "m"));
                    cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Centimeter, "cm"));
                    cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Millimeter, "mm"));
                    cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Micron, "um"));
                }
            }

            // The grid unit list is only emptied here and is not refilled.
            cmbGridUnit.Items.Clear();
        }

        /// <summary>
        /// Update the ROI distance display
        /// </summary>
        public void UpdateRoiDistances()
        {
            // These three public refresh methods all simply re-run UpdateControls(false).
            UpdateControls(false);
        }

        /// <summary>
        /// Update the Annotation distance display
        /// </summary>
        public void UpdateAnnotationDistances()
        {
            UpdateControls(false);
        }

        /// <summary>
        /// Update the Annotation FocalLength display
        /// </summary>
        public void UpdateAnnotationFocalLength()
        {
            UpdateControls(false);
        }

        private void rbAcuteObtuse_Click(object sender, EventArgs e)
        {
            // Only the ShowAcute flag is set here; the form is not refreshed and no change
            // notification is raised.
            if (activeAnnotation is MeasAngleAnnotation ma)
            {
                ma.ShowAcute = rbAcute.Checked;
            }
        }

        /// <summary>
        /// Intercept delete key so combo boxes do not go into combo box edit mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combo_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking Delete as handled stops the combo box from acting on it.
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
        }

        /// <summary>
        /// Swallow key presses so combo boxes do not go into combo box edit mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combo_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every character key press is swallowed, so nothing can be typed into the combo's
            // text.
            e.Handled = true;
        }

        private void AnnotationPropertiesDialog_Move(object sender, EventArgs e)
        {
            // The container receives the dialog itself on every move.
            _annotationContainer.PropertiesDialogMove(this);
        }

        private void spinEdit_Properties_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            // The button kind is forwarded so that the stepping below replaces the editor's own
            // handling.
            HandleSpinEditProperties_ButtonPressed(sender as SpinEdit, e.Button.Kind);
        }
        private void HandleSpinEditProperties_ButtonPressed(SpinEdit editor, ButtonPredefines buttonKind)
        {
            // Stepping down subtracts Increment, but a result under MinValue leaves the value
            // untouched instead of clamping. With MinValue 1, value 1.5 and Increment 1, the value
            // stays at 1.5.
            if (buttonKind == ButtonPredefines.SpinLeft || buttonKind == ButtonPredefines.Minus)
            {
                var nv = (decimal)editor.EditValue - editor.Properties.Increment;
                if (nv < editor.Properties.MinValue)
                    return;

                editor.EditValue = nv;
            }

            // Stepping up mirrors this: a result above MaxValue leaves the value unchanged.
            if (buttonKind == ButtonPredefines.SpinRight || buttonKind == ButtonPredefines.Plus)
            {
                var nv = (decimal)editor.EditValue + editor.Properties.Increment;
                if (nv > editor.Properties.MaxValue)
                    return;

                editor.EditValue = nv;
            }
        }

        private void AnnotationPropertiesDialog_LocationChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets up controls & layout for touch screen.
        /// </summary>
        private void SetupForTouch()
        {
            // Layout is suspended while dozens of controls move, and ResumeLayout(false) resumes
            // it without forcing an immediate layout pass.
            this.SuspendLayout();

            this.Width = 500;
            // One font instance is shared by every resized control below.
            var defaultFont = new Font("Segoe UI", 14.25f);

            /* Line settings */
            pnlLineText.Location = new Point(0, 0);
            // Panels are 480 pixels wide inside a 500-pixel form and are stacked by their Y
            // location.
            pnlLineText.Size = new Size(480, 50);

            cbLine.Location = new Point(20, 5 + 4);
            cbLine.Font = defaultFont;
            labelLine.Location = new Point(20, 9);
            labelLine.Font = defaultFont;
            btnLine.Location = new Point(390, 8);
            btnLine.Size = new Size(33, 32);

            // Adjust line width settings
            pnlLineWidth.Size = pnlLineText.Size;
            lblLineWidth.Font = defaultFont;
            lblLineWidth.Size = new Size(70 - 3, 24 + 1);
            lblLineWidth.Location = new Point(20, 8);

            nudLineWidth.Size = new Size(100 + 22, 24 + 8);
            nudLineWidth.Font = defaultFont;
            nudLineWidth.Location = new Point(350, 1);

            /* Arrow settings */
            pnlArrow.Size = new Size(480, 100);
            pnlArrow.Location = new Point(0, 102);
            cbArrowStart.Font = defaultFont;
            cbArrowStart.Location = new Point(20, 9);
            cbArrowEnd.Font = defaultFont;
            cbArrowEnd.Location = new Point(20, 50);

            /* Fill settings */
            pnlFill.Location = new Point(0, 200);
            pnlFill.Size = new Size(480, 50);
            cbFill.Font = defaultFont;
            cbFill.Location = new Point(20, 7);
            btnFill.Size = btnLine.Size;
            btnFill.Location = new Point(390, 7);

            // Adjust transparency
            pnlTransp.Size = pnlLineText.Size;
            lblFillTransp.Font = defaultFont;
            lblFillTransp.Location = new Point(20, 8);
            trkFillTransp.Size = new Size(198, 24);
            trkFillTransp.Location = new Point(146, 10);

            nudFillTransp.Size = nudLineWidth.Size;
            nudFillTransp.Font = defaultFont;
            nudFillTransp.Location = new Point(350, 1);

            /* Font setttings */
            pnlFont.Location = new Point(0, 576);
            pnlFont.Size = new Size(480, 50);
            lblFont.Font = defaultFont;
            lblFont.Location = new Point(20, 9);
            txtFontValue.Font = defaultFont;
            txtFontValue.Location = new Point(79, 9);
            // The font text box fills the gap between the label and the font button.
            txtFontValue.Size = new Size(340 - 3, 26);
            btnFont.Font = defaultFont;
            btnFont.Location = new Point(422, 3);
            btnFont.Size = new Size(50, 42);

            /* Image settings */
            pnlImage.Location = new Point(0, 627);
            pnlImage.Size = new Size(480, 50);
            lblImage.Font = defaultFont;
            lblImage.Location = new Point(20, 14);
            label1.Font = defaultFont;
            label1.Location = new Point(86, 16 - 2);
            label1.Size = new Size(330, 29);
            lblImageVal.Font = defaultFont;
            lblImageVal.Location = new Point(86, 16 - 2);
            // SetImageFileText measures file names against this 330-pixel label width, so the
            // truncation follows this size.
            lblImageVal.Size = new Size(330, 29);
            btnImage.Font = defaultFont;
            btnImage.Location = new Point(422, 5);
            btnImage.Size = new Size(50, 42);

            // Image aspect settings
            pnlAspect.Location = new Point(0, 678);
            pnlAspect.Size = new Size(480, 50);
            cbFixAspect.Font = defaultFont;
            cbFixAspect.Location = new Point(20, 3);
            cbFixAspect.Size = new Size(403, 44);

            /* ROI & Plot settings */
            // ROI selection.
            pnlRoiPlot.Location = new Point(0, 729);
            pnlRoiPlot.Size = new Size(480, 300);
            lblRoi.Font = defaultFont;
            lblRoi.Location = new Point(22, 6);
            lblRoi.Size = new Size(42, 25);
            lblPlotType.Font = defaultFont;
            lblPlotType.Location = new Point(22, 44);
            lblPlotType.Size = new Size(42, 25);
            lblDirection.Font = defaultFont;
            lblDirection.Location = new Point(22, 83);
            lblDirection.Size = new Size(108, 25);

            cmbRois.Font = defaultFont;
            cmbRois.Location = new Point(150, 3);
            cmbRois.Size = new Size(150 + 28, 25 + 8);
            cmbPlotType.Font = defaultFont;
            cmbPlotType.Location = new Point(150, 41);
            cmbPlotType.Size = cmbRois.Size;
            cmbDirection.Font = defaultFont;
            cmbDirection.Location = new Point(150, 80);
            cmbDirection.Size = cmbRois.Size;

            cbShowConnector.Font = defaultFont;
            cbShowConnector.Location = new Point(20, 122);
            cbShowConnector.Size = new Size(280 + 28, 27 + 8);
            cbTrackPlayback.Font = defaultFont;
            cbTrackPlayback.Location = new Point(20, 167);
            cbTrackPlayback.Size = cbShowConnector.Size;
            cbShowOvlys.Font = defaultFont;
            cbShowOvlys.Location = new Point(20, 212);
            cbShowOvlys.Size = cbShowConnector.Size;
            cbShowLegend.Font = defaultFont;
            cbShowLegend.Location = new Point(20, 257);
            cbShowLegend.Size = cbShowConnector.Size;

            /* Measurement Settings */
            pnlMeasUnit.Location = new Point(0, 1081);
            pnlMeasUnit.Size = new Size(480, 50);
            lblMeasUnit.Font = defaultFont;
            lblMeasUnit.Location = new Point(20, 8);
            cmbMeasUnit.Font = defaultFont;
            cmbMeasUnit.Location = new Point(190, 5);
            cmbMeasUnit.Size = new Size(255 + 27, 25 + 8);

            pnlAngle.Location = new Point(0, 1132);
            pnlAngle.Size = new Size(480, 50);
            rbAcute.Font = defaultFont;
            rbAcute.Location = new Point(20 + 7, 5 + 1);
            rbAcute.Size = new Size(70 + 8, 25 + 4);
            rbObtuse.Font = defaultFont;
            rbObtuse.Location = new Point(120 + 9, 5 + 1);
            rbObtuse.Size = new Size(86 + 4, 25 + 4);

            /* Scale grid */
            pnlDistance.Location = new Point(0, 1183);
            pnlDistance.Size = new Size(480, 50);
            lblRoiDist.Font = defaultFont;
            lblRoiDist.Location = new Point(20, 8);
            cmbDistance.Font = defaultFont;
            cmbDistance.Location = new Point(150, 5);
            cmbDistance.Size = new Size(322, 25 + 8);

            pnlGrid.Location = new Point(0, 1234);
            pnlGrid.Size = new Size(480, 158);

            lblRows.Font = defaultFont;
            lblRows.Location = new Point(20, 8);
            nudRows.Font = defaultFont;
            nudRows.Location = new Point(100, 2);
            nudRows.Size = new Size(100 + 22, 24 + 8);
            lblCols.Font = defaultFont;
            lblCols.Location = new Point(240, 8);
            nudCols.Font = defaultFont;
            nudCols.Location = new Point(320, 2);
            nudCols.Size = new Size(100 + 22, 24 + 8);

            lblDispUnit.Font = defaultFont;
            lblDispUnit.Location = new Point(20, 62);
            cmbGridUnit.Font = defaultFont;
            cmbGridUnit.Location = new Point(190, 56);
            cmbGridUnit.Size = new Size(170, 25 + 8);

            lblXUnits.Font = defaultFont;
            lblXUnits.Location = new Point(20, 108);
            nudXUnits.Font = defaultFont;
            nudXUnits.Location = new Point(100, 102);
            nudXUnits.Size = new Size(100 + 22, 24 + 8);
            lblYUnits.Font = defaultFont;
            lblYUnits.Location = new Point(240, 108);
            nudYUnits.Font = defaultFont;
            nudYUnits.Location = new Point(320, 102);
            nudYUnits.Size = new Size(100 + 22, 24 + 8);

            /* Hide and manual lock settings */
            pnlHideManLock.Location = new Point(0, 1374);
            pnlHideManLock.Size = new Size(480, 50);
            chkHidden.Font = defaultFont;
            chkHidden.Location = new Point(20 + 9, 4 + 1);
            chkHidden.Size = new Size(70 + 31, 24 + 0);
            chkLocked.Font = defaultFont;
            chkLocked.Location = new Point(120 + 10, 4 + 1);
            chkLocked.Size = chkHidden.Size;


            // _pnlTouchPlacement must be positioned before the next two lines, because they chain
            // off its Bottom.
            _pnlTouchPlacement.Location = new Point(0, 1315);

            /* Put pnlFuture remaining advanced panels off the bottom. */
            pnlAdvTools.Location = new Point(0, _pnlTouchPlacement.Bottom);
            // pnlFuture is placed directly under pnlAdvTools.
            pnlFuture.Location = new Point(0, pnlAdvTools.Bottom);

            this.ResumeLayout(false);
        }
    }
}
