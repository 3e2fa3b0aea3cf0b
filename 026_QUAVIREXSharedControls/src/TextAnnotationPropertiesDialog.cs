/*
 * Implements a floating Windows Forms tool window that edits the text annotation currently active
 * in an AnnotationContainer. The container's ActiveAnnotationChanged event drives the window.
 * UpdateAnnotationList refills the name combo and assigns ActiveAnnotation, which keeps only text
 * annotations that are not date-time ones and then calls UpdateControls to lay out and fill the
 * panels. Each editing handler first copies the annotation with Replicate into originalAnnotation,
 * then changes it, then calls NotifyAnnotationChanged, which informs the container and the target
 * control and refreshes the controls. The inUpdate flag makes the value-changed handlers ignore
 * values that UpdateControls writes itself. Touch mode adds a placement panel and a larger fixed
 * layout, both built once in the constructor.
 */
using System;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraCharts.Native;
using System.Collections.Generic;
using QUAVIREX.Shared.Controls.ROIs;

namespace QUAVIREX.Shared.Controls {
    /// <summary>
    /// The window is normally hidden rather than closed: a user close is cancelled in FormClosing,
    /// and visibility follows the container's active annotation, so one instance serves the
    /// container for its whole life.
    /// </summary>
    public class TextAnnotationPropertiesDialog : Form {

        #region Private data members

        private LorraRex.QUAVIREX_log _logger;
        /// <summary>
        /// Taken from the container's Parent in the constructor; it supplies the owner form, image
        /// mapping and image size, and it receives AnnotationPropertiesChanged after every edit.
        /// </summary>
        private IAnnotatable _targetControl;
        private AnnotationContainer _annotationContainer;
        /// <summary>
        /// The container's preferences object; the dialog location and size are read from it in
        /// Load, written on move and resize, and saved when the user closes the window.
        /// </summary>
        protected ObjectPreferences _prefs;
        private AppSettingsShared _appSettingsShared;
        /// <summary>
        /// Created only when touchUIMode is true and null otherwise, which is why every use is
        /// behind a _touchUIMode check or inside SetupForTouch.
        /// </summary>
        private TouchPlacementCtl _pnlTouchPlacement;

        /// <summary>
        /// True while UpdateAnnotationList repopulates the combo, so
        /// cbActiveAnnot_SelectedIndexChanged does not call ActivateAnnotation back into the
        /// container in the middle of a container-driven change.
        /// </summary>
        protected bool inActivate;
        /// <summary>
        /// Set while HandleTextChanged pushes typed text into the annotation, so the UpdateControls
        /// call triggered by NotifyAnnotationChanged does not write the lines back into rtbText
        /// while the user is typing.
        /// </summary>
        private bool _userTextEntry;
        /// <summary>
        /// Snapshot of the annotation taken just before each change; NotifyAnnotationChanged passes
        /// it to the target control together with the changed annotation, so the target sees both
        /// the before and after states.
        /// </summary>
        protected Annotation originalAnnotation;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Constructor/Dispose

        /// <summary>
        /// The order of steps matters: the touch layout must be built before the sizes are
        /// measured, so that the minimum sizes reflect the enlarged panels, and initialized is set
        /// only after measuring so that the earlier UpdateControls calls do nothing.
        /// </summary>
        public TextAnnotationPropertiesDialog(LorraRex.QUAVIREX_log logger, AnnotationContainer container, AppSettingsShared appSettingsShared, bool touchUIMode = false)
            : base() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _logger = logger;
            _touchUIMode = touchUIMode;
            if (_touchUIMode) {
                // The placement panel raises PlacementChangeRequest for the nudge and size
                // buttons; the handler applies the change to the active text annotation.
                _pnlTouchPlacement = new TouchPlacementCtl(_logger);
                this.Controls.Add(_pnlTouchPlacement);
                _pnlTouchPlacement.PlacementChangeRequest += _pnlTouchPlacement_PlacementChangeRequest;

                SetupForTouch();
            }
            // Gap below the advanced panel at design size; UpdateControls adds it to the height
            // reserved for the fixed panels.
            _handleHeight = this.ClientRectangle.Bottom - pnlAdvTools.Bottom;
            _minWidth = this.Width;
            // The design-time height includes the advanced panel, so the standard height is that
            // height minus the panel; for example a design height of 420 with a 120-pixel advanced
            // panel gives a standard height of 300.
            _minHeightAdv = this.Height;
            _minHeightStd = _minHeightAdv - pnlAdvTools.Height;
            this.Height = _minHeightStd;
            this.Width = _minWidth;
            AdjustMinimumSize();
            this.DoubleBuffered = true;
            // Until this flag is set, UpdateControls returns immediately, so the designer-driven
            // events raised during construction cannot lay out panels before the size fields
            // exist.
            initialized = true;
            _appSettingsShared = appSettingsShared;
            _annotationContainer = container;
            // The container's Parent is used as the target control for notifications, positioning
            // and image-coordinate checks.
            _targetControl = _annotationContainer.Parent;
            _annotationContainer.ActiveAnnotationChanged += _annotationContainer_ActiveAnnotationChanged;

            _prefs = _annotationContainer.Preferences;
            _prefs.AnnotationPreferencesChanged += _prefs_AnnotationPreferencesChanged;
            
            chkImageCoords.Checked = showImageCoords;

            // With no active annotation, the first UpdateControls hides every editing panel.
            activeAnnotation = null;
            // btnHidden sits just outside the client area; ActiveAnnotationChanged gives it focus
            // when the dialog appears, so no visible text editor holds focus and CheckFocus lets
            // arrow and Delete keys act on the annotation.
            btnHidden.Location = new Point(ClientRectangle.Right + 10, ClientRectangle.Top - 10);

            // Add a custom ContextMenu for spell check
            ContextMenu cmnu = new ContextMenu();
            // The spell-check context menu replaces any default menu of rtbText and offers this
            // single item, which runs OnSpellCheck over the whole text.
            MenuItem mitm = new MenuItem("Spell Check", new EventHandler(OnSpellCheck));
            cmnu.MenuItems.Add(mitm);
            rtbText.ContextMenu = cmnu;

            UpdateControls();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Syncs the dialog with the container's newly active annotation, then shows the dialog
        /// only when there is something to edit: a text annotation that is fully created and large
        /// enough, and is neither a date-time annotation nor an ROI array.
        /// </summary>
        private void _annotationContainer_ActiveAnnotationChanged(object sender, Annotation annot) {
            // The list and ActiveAnnotation are updated before Visible changes, so the controls
            // are already filled when VisibleChanged fires and sets TextPropsEditActive.
            UpdateAnnotationList(annot);

            // Don't show the dialog if the text is empty
            // Don't show the dialog if the newly activated annotation is an ROIArray
            bool bShow = ((annot != null) && !annot.Creating && annot.IsLargeEnough);

            TextAnnotation textAnnotation = annot as TextAnnotation;
            DateTimeAnnotation dateTimeAnnotation = annot as DateTimeAnnotation;
            RoiArrayContainer roiArray = annot as RoiArrayContainer;

            // Any one of these conditions hides the dialog, even when the annotation passed the
            // creation and size checks above.
            if ((textAnnotation == null) || (dateTimeAnnotation != null) || (roiArray != null)) {
                bShow = false;
            }

            Visible = bShow;

            if (Visible) {
                // Focus moves to the off-screen button so keystrokes go to the annotation and not
                // into the text box.
                btnHidden.Focus();
            }
        }

        void _prefs_AnnotationPreferencesChanged(object sender) {
        }

        /// <summary>
        /// Rebuilds the combo from the container's current names, selects the given annotation's
        /// name, then assigns ActiveAnnotation, which runs UpdateControls.
        /// </summary>
        protected void UpdateAnnotationList(Annotation an) {
            // Clearing and refilling the combo raises SelectedIndexChanged; inActivate makes that
            // handler ignore these changes.
            inActivate = true;
            cbActiveAnnot.Items.Clear();
            cbActiveAnnot.SelectedIndex = -1;
            string[] names = _annotationContainer.AnnotationNames;
            if (names != null) {
                for (int i = 0; i < names.Length; i++) {
                    // Null names are skipped, so the combo can hold fewer items than the names
                    // array.
                    if (names[i] == null || names.Length == 0) {
                        continue;
                    }

                    cbActiveAnnot.Items.Add(names[i]);
                }
            }

            if (an != null) {
                cbActiveAnnot.SelectedItem = an.Name;
            }

            inActivate = false;
            // Assigned after inActivate is cleared; the setter filters the value and lays out the
            // controls.
            ActiveAnnotation = an;

        }

        /// <summary>
        /// The setter stores either null or a TextAnnotation that is not a DateTimeAnnotation, so
        /// every handler in the dialog can assume one of those two states.
        /// </summary>
        public Annotation ActiveAnnotation {
            get {
                return activeAnnotation;
            }

            set {
                activeAnnotation = value;
                if (activeAnnotation != null) {
                    TextAnnotation ta = activeAnnotation as TextAnnotation;
                    DateTimeAnnotation dta = activeAnnotation as DateTimeAnnotation;
                    if ((ta == null) || (dta != null))
                        activeAnnotation = null;
                }

                // Re-lays out the panels for the new annotation, or hides them all when the value
                // was filtered to null.
                UpdateControls();
            }
        }

        /// <summary>
        /// Only stores the flag; the editors become enabled or disabled the next time
        /// UpdateControls runs.
        /// </summary>
        public bool ReadOnly {
            get { return readOnly; }
            set { readOnly = value; }
        }

        private void PositionPanels() {

        }

        #endregion

        #region Private Events/Functions

        protected bool readOnly;
        /// <summary>
        /// Re-entrancy guard: UpdateControls sets editor values, which raise ValueChanged and
        /// CheckedChanged events; the handlers see this flag and return instead of writing the
        /// values back to the annotation.
        /// </summary>
        private bool inUpdate;

        Annotation activeAnnotation;

        /// <summary>
        /// Measured once in the Load handler; zero means it has not been measured yet.
        /// </summary>
        private int bordersHeight;  // sum of heights of top and bottom borders
        private int _handleHeight;  // offset from bottom of advanced panel to bottom border
        private bool initialized;
        /// <summary>
        /// Selects whether the advanced tools panel is laid out and which minimum height
        /// AdjustMinimumSize applies.
        /// </summary>
        private bool showAdvanced;
        /// <summary>
        /// Mirrors chkImageCoords; when true, the location and size fields show image coordinates
        /// converted through the container's TargetControl rather than screen values.
        /// </summary>
        private bool showImageCoords;

        /// <summary>
        /// Stacks the visible panels from top to bottom and fills the editors from the active
        /// annotation. The text panel takes all the height that the fixed panels below it leave
        /// over. It returns early before construction finishes and on re-entry, because setting
        /// editor values raises events whose handlers can reach NotifyAnnotationChanged, which
        /// calls back into this method.
        /// </summary>
        private void UpdateControls() {
            if (!initialized)
                return;
            if (inUpdate)
                return;
            inUpdate = true;
            SuspendLayout();

            Annotation an = activeAnnotation;
            bool anValid = an != null;

            ShapeAnnotation sha = an as ShapeAnnotation;
            bool shaValid = sha != null;

            TextAnnotation ta = an as TextAnnotation;
            bool taValid = ta != null;

            BulletListAnnotation bla = an as BulletListAnnotation;
            bool blaValid = bla != null;

            // Every panel is hidden first and only those that apply are shown again, so nothing
            // from a previous annotation type remains on screen.
            pnlText.Visible = false;
            pnlAlignment.Visible = false;
            pnlBullets.Visible = false;
            pnlColor.Visible = false;
            pnlFont.Visible = false;
            if (_touchUIMode) {
                _pnlTouchPlacement.Visible = false;
            }
            pnlAdvTools.Visible = false;

            // Height reserved for the fixed panels below the text panel. Without touch mode, with
            // color 40, font 40, handle 10, label 20 and alignment 60, it is 170, and a client
            // height of 400 leaves 230 for the text panel. In touch mode the font panel sits
            // beside the color panel, so only the color height counts.
            int fullHeight = _touchUIMode ?
                                pnlColor.Height + _handleHeight : pnlColor.Height + pnlFont.Height + _handleHeight;
            fullHeight += lblText.Height;
            if (blaValid) {
                // Bullet-list annotations show the bullets panel in place of the alignment panel,
                // so exactly one of the two heights is reserved.
                fullHeight += pnlBullets.Height;    // replaces pnlAlignment.Height
            } else {
                fullHeight += pnlAlignment.Height;
            }
            if (_touchUIMode) {
                fullHeight += _pnlTouchPlacement.Height;
            }
            if (showAdvanced) fullHeight += pnlAdvTools.Height;

            // All centred panels use the alignment panel's width; a client width of 300 and a
            // panel width of 280 put them at x = 10.
            int panelLeft = (ClientRectangle.Width - pnlAlignment.Width) / 2;
            int curTop = 0;

            if (taValid) {
                pnlText.Visible = true;
                pnlText.Location = new Point(0, curTop);
                pnlText.Width = ClientRectangle.Width;
                // The text panel absorbs every pixel not reserved above, so resizing the window
                // grows or shrinks only the text area.
                pnlText.Height = ClientRectangle.Height - fullHeight;
                curTop += pnlText.Height;
                // The entry box starts 5 pixels below the label and fills the rest of the text
                // panel.
                pnlTextEntry.Location = new Point(9, lblText.Bottom + 5);
                pnlTextEntry.Height = pnlText.Height - pnlTextEntry.Location.Y;


                if (blaValid) {
                    pnlBullets.Visible = true;
                    pnlBullets.Location = new Point(panelLeft, curTop);
                    curTop += pnlBullets.Height;
                } else {
                    pnlAlignment.Visible = true;
                    pnlAlignment.Location = new Point(panelLeft, curTop);
                    curTop += pnlAlignment.Height;
                }

                pnlColor.Visible = true;
                pnlColor.Location = new Point(panelLeft, curTop);
                curTop += pnlColor.Height;

                pnlFont.Visible = true;
                if (_touchUIMode) {
                    // In touch mode the font panel shares the color panel's row, so curTop does
                    // not advance.
                    pnlFont.Location = new Point(pnlColor.Right, pnlColor.Top);
                } else {
                    pnlFont.Location = new Point(panelLeft, curTop);
                    curTop += pnlFont.Height;
                }

                if (activeAnnotation != null) {
                    TextAnnotation tempAn = activeAnnotation as TextAnnotation;
                    // Refreshes the read-only font description for the text annotation.
                    SetFontText(tempAn);
                }
            }

            if (_touchUIMode) {
                // In touch mode the placement panel is always shown; its sizing buttons are
                // disabled here.
                _pnlTouchPlacement.SizingEnabled = false;
                _pnlTouchPlacement.Visible = true;
                _pnlTouchPlacement.Location = new Point(0, curTop);
                curTop += _pnlTouchPlacement.Height;
            }

            // The advanced panel appears only when advanced mode is on and an annotation exists
            // that is not still being created.
            if (showAdvanced && anValid && !an.Creating) {
                pnlAdvTools.Visible = true;
                pnlAdvTools.Location = new Point(panelLeft, curTop);
                curTop += pnlAdvTools.Height;
            }

            if (showAdvanced && anValid && !an.Creating) {
                // The lock-flag lines further down set Enabled again for the location fields, so
                // those lines decide their final state.
                nudLocX.Enabled = !readOnly & anValid;
                nudLocY.Enabled = !readOnly & anValid;
                nudLocX.Visible = anValid;
                nudLocY.Visible = anValid;
                lblCenter.Visible = anValid;
                lblSize.Visible = anValid;
                lblX.Visible = anValid;
                lblY.Visible = anValid;

                lblAngle.Enabled = !readOnly & shaValid;
                nudAngle.Enabled = !readOnly & shaValid;
                lblAngle.Visible = anValid & shaValid;
                nudAngle.Visible = anValid & shaValid;
                lblCenter.Text = Properties.Resources.AnnotationPropertyCenter;
                lblSize.Text = Properties.Resources.AnnotationPropertySize;

                // In image mode the anchor comes from AnchorImage when it is set, and otherwise
                // from AnchorScreen mapped through DisplayToImage; values are rounded to two
                // places to match the editors' two decimal places.
                if (showImageCoords) {
                    if (an.AnchorImage == null) {
                        PointF pt = (PointF)_annotationContainer.TargetControl.DisplayToImage(an.AnchorScreen);
                        nudLocX.Value = (decimal)Math.Round(pt.X, 2);
                        nudLocY.Value = (decimal)Math.Round(pt.Y, 2);
                    } else {
                        nudLocX.Value = (decimal)Math.Round(an.AnchorImage.Value.X, 2);
                        nudLocY.Value = (decimal)Math.Round(an.AnchorImage.Value.Y, 2);
                    }
                } else {
                    nudLocX.Value = (decimal)an.AnchorScreen.X;
                    nudLocY.Value = (decimal)an.AnchorScreen.Y;
                }
                if (!taValid) {
                    if (showImageCoords) {
                        PointF tl = new PointF((float)(an.AnchorScreen.X - an.WidthScreen / 2.0), (float)(an.AnchorScreen.Y - an.HeightScreen / 2.0));
                        PointF br = new PointF((float)(an.AnchorScreen.X + an.WidthScreen / 2.0), (float)(an.AnchorScreen.Y + an.HeightScreen / 2.0));
                        PointF imgTl = (PointF)_annotationContainer.TargetControl.DisplayToImage(tl);
                        PointF imgBr = (PointF)_annotationContainer.TargetControl.DisplayToImage(br);
                        float w = Math.Abs(imgBr.X - imgTl.X);
                        float h = Math.Abs(imgBr.Y - imgTl.Y);
                        nudWidth.Value = (decimal)Math.Round(w, 2);
                        nudHeight.Value = (decimal)Math.Round(h, 2);
                    } else {
                        nudWidth.Value = (decimal)Math.Round(an.WidthScreen, 2);
                        nudHeight.Value = (decimal)Math.Round(an.HeightScreen, 2);
                    }
                } else {
                    // Text annotations show zero for width and height in the advanced panel.
                    nudWidth.Value = 0;
                    nudHeight.Value = 0;
                }
                // A locked anchor or locked points freezes the centre fields; only locked points
                // freeze the size fields.
                lblCenter.Enabled = !(an.LockAnchor || an.LockPoints);
                nudLocX.Enabled = !(an.LockAnchor || an.LockPoints);
                nudLocY.Enabled = !(an.LockAnchor || an.LockPoints);
                lblSize.Enabled = !an.LockPoints;
                nudWidth.Enabled = !an.LockPoints;
                nudHeight.Enabled = !an.LockPoints;

            }

            // The angle editor is used only for shape annotations, and it is disabled and reset to
            // zero for any other annotation.
            if (shaValid) {
                lblAngle.Enabled = !sha.LockPoints;
                nudAngle.Enabled = !sha.LockPoints;
                nudAngle.Value = (decimal)sha.Angle;
            } else {
                lblAngle.Enabled = false;
                nudAngle.Enabled = false;
                nudAngle.Value = 0;
            }

            btnColor.Enabled = !readOnly;
            btnColor.Visible = anValid;
            // The color button's background shows the annotation's current line color.
            if (anValid)
                btnColor.BackColor = an.LineColor;

            if (anValid) {
                if (taValid) {
                    labelColor.Visible = true;
                }
            } else {
                labelColor.Visible = false;
            }

            rtbText.Enabled = !readOnly & taValid;
            rtbText.Visible = taValid;
            gbTxtAlign.Enabled = !readOnly & taValid;
            gbTxtAlign.Visible = taValid;
            btnFont.Enabled = !readOnly & taValid;
            btnFont.Visible = taValid;
            if (taValid) {
                // Skipped while HandleTextChanged is pushing typed text, so the box keeps what the
                // user is typing.
                if (!_userTextEntry) {
                    rtbText.Lines = ta.Lines;
                }

                if (blaValid) {
                    // Any bullet style other than Dot or Dash is shown as Number.
                    if (bla.BulletStyle == BulletType.Dot) {
                        rbDot.Checked = true;
                    } else if (bla.BulletStyle == BulletType.Dash) {
                        rbDash.Checked = true;
                    } else {
                        rbNumber.Checked = true;
                    }
                    nudBulletSpace.Value = (decimal)bla.BulletSpacing;
                    nudLineSpace.Value = (decimal)bla.LineSpacing;
                } else {
                    // Any alignment other than Left or Middle is shown as Right.
                    if (ta.Align == TextAnnotation.TextAlign.Left) {
                        rbTxtLeft.Checked = true;
                    } else if (ta.Align == TextAnnotation.TextAlign.Middle) {
                        rbTxtMiddle.Checked = true;
                    } else {
                        rbTxtRight.Checked = true;
                    }
                }
            }

            ResumeLayout();
            // The flag is cleared only after layout resumes, so events raised during the resume
            // are still ignored by the handlers.
            inUpdate = false;
        }//UpdateControls

        /// <summary>
        /// Opens a font dialog on the annotation's AdjustFont and applies the chosen font. An
        /// ArgumentException, which an unsupported font can raise, shows a message and reopens the
        /// dialog; any other exception is thrown again. Cancel ends the loop with no change.
        /// </summary>
        private void btnFont_Click(object sender, EventArgs e) {
            TextAnnotation ta = activeAnnotation as TextAnnotation;
            if (ta != null) {
                bool okay = false;
                while (!okay) {
                    FontDialog dlgFont = new FontDialog();
                    if (ta != null) {
                        dlgFont.Font = ta.AdjustFont;
                    }
                    try {
                        if (dlgFont.ShowDialog() == DialogResult.OK) {
                            // The snapshot is taken only after OK, so a cancelled dialog leaves
                            // originalAnnotation untouched.
                            originalAnnotation = ta.Replicate();
                            ta.AdjustFont = dlgFont.Font;
                            SetFontText(ta);
                            NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                        }
                        okay = true;
                    } catch (Exception ex) {
                        if (ex is ArgumentException) {
                            // crash occurs from invalid font being chosen
                            MessageBox.Show(this, "Unsupported font selected. Please choose another font.", "Invalid Font");
                            continue;
                        } else {
                            throw (ex);
                        }
                    }
                }
            }
        }//btnFont_Click

        /// <summary>
        /// Applies a color picked in a color dialog to the annotation's LineColor. The shared
        /// custom-color palette is loaded into the dialog and written back afterwards.
        /// </summary>
        private void btnColor_Click(object sender, EventArgs e) {
            Annotation an = activeAnnotation;
            if (an != null) {
                ColorDialog dlgColor = new ColorDialog();
                dlgColor.ShowHelp = true;
                dlgColor.Color = an.LineColor;
                if (_appSettingsShared != null) {
                    dlgColor.CustomColors = _appSettingsShared.CustomColors;
                }
                if (dlgColor.ShowDialog(this) == DialogResult.OK) {
                    originalAnnotation = an.Replicate();
                    an.LineColor = dlgColor.Color;
                    btnColor.BackColor = dlgColor.Color;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);

                    // save the custom colors
                    if (_appSettingsShared != null) {
                        // Preferences are written to storage only when the palette actually
                        // changed, which avoids a write on every color pick.
                        if (!_appSettingsShared.CustomColorsMatch(dlgColor.CustomColors)) {
                            _appSettingsShared.CustomColors = dlgColor.CustomColors;
                            _appSettingsShared.WritePreferences();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the width field to a shape annotation. In image mode it builds a box of the new
        /// width around AnchorImage with the current HeightImage, maps both corners to the display
        /// and uses their horizontal distance; for example, anchor x 100 and width 20 give corners
        /// at 90 and 110, and at a display scale of 2 the screen width is 40.
        /// </summary>
        private void nudWidth_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;
            ShapeAnnotation sa = activeAnnotation as ShapeAnnotation;
            if (sa != null) {
                originalAnnotation = sa.Replicate();
                float nudValue;
                if (showImageCoords) {
                    Annotation an = activeAnnotation;
                    PointF tlImage = new PointF((float)(an.AnchorImage.Value.X - (float)nudWidth.Value / 2.0F), (float)(an.AnchorImage.Value.Y - an.HeightImage / 2.0F));
                    PointF brImage = new PointF((float)(an.AnchorImage.Value.X + (float)nudWidth.Value / 2.0F), (float)(an.AnchorImage.Value.Y + an.HeightImage / 2.0F));
                    PointF tlDisplay = (PointF)_annotationContainer.TargetControl.ImageToDisplay(tlImage);
                    PointF brDisplay = (PointF)_annotationContainer.TargetControl.ImageToDisplay(brImage);
                    nudValue = Math.Abs(brDisplay.X - tlDisplay.X);
                } else {
                    nudValue = (float)nudWidth.Value;
                }
                sa.Width = nudValue;
            }
        }

        /// <summary>
        /// Same as the width handler on the vertical axis: in image mode the new height and the
        /// current WidthImage form a box around AnchorImage, and the vertical distance between its
        /// mapped corners becomes the screen height.
        /// </summary>
        private void nudHeight_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;
            ShapeAnnotation sa = activeAnnotation as ShapeAnnotation;
            if (sa != null) {
                originalAnnotation = sa.Replicate();
                float nudValue;
                if (showImageCoords) {
                    Annotation an = activeAnnotation;
                    PointF tlImage = new PointF((float)(an.AnchorImage.Value.X - an.WidthImage / 2.0F), (float)(an.AnchorImage.Value.Y - (float)nudHeight.Value / 2.0F));
                    PointF brImage = new PointF((float)(an.AnchorImage.Value.X + an.WidthImage / 2.0F), (float)(an.AnchorImage.Value.Y + (float)nudHeight.Value / 2.0F));
                    PointF tlDisplay = (PointF)_annotationContainer.TargetControl.ImageToDisplay(tlImage);
                    PointF brDisplay = (PointF)_annotationContainer.TargetControl.ImageToDisplay(brImage);
                    nudValue = Math.Abs(brDisplay.Y - tlDisplay.Y);
                } else {
                    nudValue = (float)nudHeight.Value;
                }
                sa.Height = nudValue;
            }
        }

        private void rtbText_TextChanged(object sender, EventArgs e) {
            HandleTextChanged((RichTextBox)sender);
        }

        /// <summary>
        /// Copies the box's lines into the text annotation and notifies listeners. _userTextEntry
        /// is held true across the notification so the refresh that follows keeps the user's text
        /// as typed.
        /// </summary>
        private void HandleTextChanged(RichTextBox rtb) {
            if (inUpdate) return;
            TextAnnotation ta = activeAnnotation as TextAnnotation;
            if (ta != null) {
                originalAnnotation = ta.Replicate();
                _userTextEntry = true;
                ta.Lines = rtb.Lines;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                _userTextEntry = false;
            }
        }//HandleTextChanged

        /// <summary>
        /// Writes the new angle to the shape and reports it as a move, not as a content change.
        /// </summary>
        private void nudAngle_ValueChanged(object sender, EventArgs e) {
            if (inUpdate) return;
            ShapeAnnotation sa = activeAnnotation as ShapeAnnotation;
            if (sa != null) {
                originalAnnotation = sa.Replicate();
                sa.Angle = (float)nudAngle.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
            }
        }//nudAngle_ValueChanged

        /// <summary>
        /// Line annotations move their start point horizontally. In image mode the start point is
        /// mapped to image space, its X is replaced, and it is mapped back; only the resulting
        /// display X is kept. Other annotations take a new anchor built from the field's X and the
        /// current image or screen Y.
        /// </summary>
        private void nudLocX_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;
            Annotation an = activeAnnotation;
            if (an != null) {
                originalAnnotation = an.Replicate();
                LineAnnotation la = an as LineAnnotation;
                if (la != null) {
                    if (showImageCoords) {
                        PointF imgPt = (PointF)_annotationContainer.TargetControl.DisplayToImage(la.StartPoint);
                        imgPt.X = (float)nudLocX.Value;
                        PointF dspPt = (PointF)_annotationContainer.TargetControl.ImageToDisplay(imgPt);
                        la.StartPoint = new PointF(dspPt.X, la.StartPoint.Y);
                    } else {
                        la.StartPoint = new PointF((float)nudLocX.Value, la.StartPoint.Y);
                    }
                }
                else {
                    if (showImageCoords) {
                        PointF imgPt = new PointF((float)nudLocX.Value, an.AnchorImage.Value.Y);
                        an.AnchorScreen = (PointF)_annotationContainer.TargetControl.ImageToDisplay(imgPt);
                    } else {
                        an.AnchorScreen = new PointF((float)nudLocX.Value, an.AnchorScreen.Y);
                    }
                }
                // CompleteScreenAdjustment runs before the notification, so listeners see the
                // annotation with its derived data already updated for the new position.
                _annotationContainer.CompleteScreenAdjustment(an);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
            }
        }//nudLocX_ValueChanged

        /// <summary>
        /// Vertical counterpart of nudLocX_ValueChanged: it replaces only Y, through image space
        /// when image coordinates are shown.
        /// </summary>
        private void nudLocY_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;
            Annotation an = activeAnnotation;
            if (an != null) {
                originalAnnotation = an.Replicate();
                LineAnnotation la = an as LineAnnotation;
                if (la != null) {
                    if (showImageCoords) {
                        PointF imgPt = (PointF)_annotationContainer.TargetControl.DisplayToImage(la.StartPoint);
                        imgPt.Y = (float)nudLocY.Value;
                        PointF dspPt = (PointF)_annotationContainer.TargetControl.ImageToDisplay(imgPt);
                        la.StartPoint = new PointF(la.StartPoint.X, dspPt.Y);
                    } else {
                        la.StartPoint = new PointF(la.StartPoint.X, (float)nudLocY.Value);
                    }
                }
                else {
                    if (showImageCoords) {
                        PointF imgPt = new PointF(an.AnchorImage.Value.X, (float)nudLocY.Value);
                        an.AnchorScreen = (PointF)_annotationContainer.TargetControl.ImageToDisplay(imgPt);
                    } else {
                        an.AnchorScreen = new PointF(an.AnchorScreen.X, (float)nudLocY.Value);
                    }
                }
                _annotationContainer.CompleteScreenAdjustment(an);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
            }
        }//nudLocY_ValueChanged

        /// <summary>
        /// Central notification step after every edit. A plot is resized only for resize actions,
        /// and the container is told about rescaled ROI data only for rescale actions. After that
        /// the container and the target control are informed, the latter with the before and after
        /// states, and finally the controls are refreshed from the changed annotation.
        /// </summary>
        protected void NotifyAnnotationChanged(ObjectAction.ObjectActionType type) {
            if ((activeAnnotation is PlotAnnotation) && (type == ObjectAction.ObjectActionType.ResizeAnnotation)) {
                ((PlotAnnotation)activeAnnotation).AdjustPlotSize(true);
            }
            if (type == ObjectAction.ObjectActionType.RescaleROI) {
                _annotationContainer.NotifyRoiDataRescaled();
            }
            _annotationContainer.AnnotationPropertiesChanged();

            if (_targetControl != null)
                _targetControl.AnnotationPropertiesChanged(this, type, activeAnnotation, originalAnnotation);
            UpdateControls();
        }//NotifyAnnotationChanged

        protected override void OnResizeEnd(EventArgs e) {
            if (_prefs != null) {
                // The container's off-screen point is never stored, so a dialog parked off screen
                // does not become the saved position.
                if (Location != _annotationContainer.PointOffScreen && Location != _prefs.DialogLocation) {
                    _prefs.DialogLocation = Location;
                }
                Size newSize = Size;
                // The saved size excludes the advanced panel, so the stored value is always a
                // standard-height size; for example 320x500 with a 120-pixel advanced panel is
                // saved as 320x380.
                if(showAdvanced) newSize = new Size(Size.Width, Size.Height - pnlAdvTools.Height);
                if (newSize != _prefs.TextDialogSize) {
                    _prefs.TextDialogSize = newSize;
                }
            }
            base.OnResizeEnd(e);
        }//OnResizeEnd

        /// <summary>
        /// Saves every new location except the container's off-screen point, so a restart restores
        /// the last visible position.
        /// </summary>
        protected override void OnMove(EventArgs e) {
            if (_prefs != null) {
                if (Location != _annotationContainer.PointOffScreen && Location != _prefs.DialogLocation) {
                    _prefs.DialogLocation = Location;
                }
            }
            base.OnMove(e);
        }//OnMove

        /// <summary>
        /// Entry point for code outside the dialog that has changed the active annotation: it
        /// completes the screen adjustment and runs the usual notification and refresh.
        /// </summary>
        public void ExternValueChanged(){
            if (activeAnnotation != null) {
                _annotationContainer.CompleteScreenAdjustment(activeAnnotation);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }//ExternValueChanged


        /// <summary>
        /// User selection in the combo activates that annotation through the container, which then
        /// raises ActiveAnnotationChanged back into this dialog; index -1 deactivates. Changes made
        /// by UpdateAnnotationList are ignored.
        /// </summary>
        private void cbActiveAnnot_SelectedIndexChanged(object sender, EventArgs e) {
            if (!inActivate) {
                if (cbActiveAnnot.SelectedIndex == -1) {
                    _annotationContainer.ActivateAnnotation((Annotation)null);
                } else {
                    _annotationContainer.ActivateAnnotation((string)cbActiveAnnot.SelectedItem);
                }
            }
        }//cbActiveAnnot_SelectedIndexChanged

        /// <summary>
        /// An application exit lets the form close normally. A user close saves preferences and is
        /// cancelled; an invalid active annotation is removed first unless it asks to be kept, in
        /// which case the dialog stays open. Otherwise the window hides and the container
        /// deactivates its annotation. Other close reasons pass through unchanged.
        /// </summary>
        private void TextAnnotationPropertiesDialog_FormClosing(object sender, FormClosingEventArgs e) {
            if (e.CloseReason == CloseReason.ApplicationExitCall) {
                return;
            }
            if (e.CloseReason == CloseReason.UserClosing) {
                if(_prefs != null) _prefs.Save();
                e.Cancel = true;
                Annotation an = activeAnnotation;
                if (an != null && !an.IsValid(true)){
                    if (an.KeepInvalidAnnotation){ 
                        return; 
                    } else {
                        _annotationContainer.RemoveAnnotation(an, true);
                    }
                }
                this.Hide();
                _annotationContainer.ActivateAnnotation((Annotation)null);
            }
        }//TextAnnotationPropertiesDialog_FormClosing

        private void TextAnnotationPropertiesDialog_Load(object sender, EventArgs e) {
            // The target's form becomes the owner, and TopMost, which the designer sets, is turned
            // off so the dialog stays above its owner without covering other applications.
            Owner = _targetControl.ParentForm;
            TopMost = false;
            _annotationContainer.AssocImageControl.CheckParentForm();

            // Non-client height is measured once, on the first load, and that first load also
            // triggers a layout.
            if (bordersHeight == 0) {
                bordersHeight = this.Height - this.ClientRectangle.Height;
                UpdateControls();
            }
            Size ptSize = _prefs.TextDialogSize;
            // A non-empty saved size is applied as it is.
            if (!(ptSize.IsEmpty) && (this.Size != _prefs.TextDialogSize)) this.Size = _prefs.TextDialogSize;
            System.Drawing.Point ptLocation = _prefs.DialogLocation;
            // A saved location that differs from the current one is clamped by VerifyPosition
            // before use. Without one, a form still at (0,0) is placed at the target's top-right
            // corner minus its own width, so a target corner at (1200,100) with width 300 gives
            // (900,100). Any other location is only clamped.
            if (!(ptLocation.IsEmpty) && (this.Location != _prefs.DialogLocation)) {
                this.Location = DisplayPosition.VerifyPosition(_prefs.DialogLocation, new Size(this.Width, this.Height));
            } else {
                ptLocation = this.Location;
                if (ptLocation.IsEmpty) {
                    System.Drawing.Point ptNew = _targetControl.TargetTopRight;
                    ptNew.Offset(-(this.Width), 0);
                    this.Location = DisplayPosition.VerifyPosition(ptNew, new Size(this.Width, this.Height));
                } else {
                    System.Drawing.Point ptChecked = DisplayPosition.VerifyPosition(this.Location, new Size(this.Width, this.Height));
                    if (ptChecked != this.Location) {
                        this.Location = ptChecked;
                    }
                }
            }
        }//TextAnnotationPropertiesDialog_Load

        /// <summary>
        /// Walks down the chain of child controls that contain the focus to the deepest one and
        /// reports whether it takes typed input: a TextBox, a RichTextBox or an UpDownBase such as
        /// NumericUpDown. Key handlers use this flag to leave Delete and arrows to the editor.
        /// </summary>
        protected void CheckFocus(out Control focusedControl, out bool focusedText) {
            focusedControl = null;
            focusedText = false;
            for (int i = 0; i < Controls.Count; i++) {
                Control ctl = Controls[i];
                if (ctl.ContainsFocus) {
                    // Each level picks the first child containing focus; the loop stops at a
                    // control with no children or with no child that holds focus.
                    while (ctl.Controls.Count > 0) {
                        bool foundChild = false;
                        for (int j = 0; j < ctl.Controls.Count; j++) {
                            Control cc = ctl.Controls[j];
                            if (cc.ContainsFocus) {
                                foundChild = true;
                                ctl = cc;
                                break;
                            }
                        }
                        if (!foundChild) break;
                    }
                    focusedControl = ctl;
                    break;
                }
            }

            if (focusedControl != null) {
                if (focusedControl is TextBox || focusedControl is RichTextBox || focusedControl is UpDownBase) {
                    focusedText = true;
                }
            }

        }

        /// <summary>
        /// Form-level key handling, which the designer's KeyPreview setting routes here before the
        /// focused control. Delete removes the active annotation, with a confirmation only for
        /// ROIs; arrows nudge it. Both apply only when no text editor has focus. Shift+Alt+F and
        /// Shift+Alt+B change stacking order whatever has focus.
        /// </summary>
        public void TextAnnotationPropertiesDialog_KeyDown(object sender, KeyEventArgs e) {
            Control focusedControl;
            bool focusedText;
            CheckFocus(out focusedControl, out focusedText);

            if (!focusedText) {
                if (e.KeyCode == Keys.Delete) {
                    if (activeAnnotation != null) {
                        if (activeAnnotation is Roi) {
                            string capt = Properties.Resources.RoiDeletePromptCaption;
                            if (MessageBox.Show(Properties.Resources.RoiDeleteSelectedPrompt, capt, MessageBoxButtons.YesNo) == DialogResult.Yes) {
                                _annotationContainer.RemoveROI((Roi)activeAnnotation, true);
                            }
                        } else {
                            _annotationContainer.RemoveAnnotation(activeAnnotation, true);
                        }
                        // The notification runs even when the user answers No to the ROI prompt.
                        NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                        e.Handled = true;
                    }
                }
            }
            if (!focusedText) {
                if (activeAnnotation != null) {
                    if (e.KeyCode == Keys.Left ||
                        e.KeyCode == Keys.Right ||
                        e.KeyCode == Keys.Up ||
                        e.KeyCode == Keys.Down) {
                        NudgeAnnotation(e.KeyCode);
                        e.Handled = true;
                    }
                }
            }

            if (e.Modifiers == (Keys.Shift | Keys.Alt) && activeAnnotation != null) {
                if (e.KeyCode == Keys.F) {
                    _annotationContainer.BringAnnotationToFront(activeAnnotation);
                    e.Handled = true;
                    // SuppressKeyPress stops the letter from also reaching the focused control.
                    e.SuppressKeyPress = true;
                    return;
                }
                if (e.KeyCode == Keys.B) {
                    _annotationContainer.SendAnnotationToBack(activeAnnotation);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    return;
                }
            }

        }//TextAnnotationPropertiesDialog_KeyDown

        /// <summary>
        /// Minimum height follows the current mode: the standard minimum when the advanced panel is
        /// hidden, and the full design height when it is shown.
        /// </summary>
        private void AdjustMinimumSize() {
            if (showAdvanced) {
                this.MinimumSize = new Size(_minWidth, _minHeightAdv);
            } else {
                this.MinimumSize = new Size(_minWidth, _minHeightStd);
            }
        }

        private void TextAnnotationPropertiesDialog_VisibleChanged(object sender, EventArgs e) {
            // In touch mode the window is made at least _minHeightTouch tall each time it appears.
            if (_touchUIMode && this.Visible && this.Height < _minHeightTouch) {
                this.Height = _minHeightTouch;
            }
            // Tells the container whether the text properties editor is on screen.
            _annotationContainer.TextPropsEditActive = this.Visible;
        }

        /// <summary>
        /// Builds the read-only font text as family, style and rounded size, for example "Arial
        /// Bold 12" for a 11.6-point bold Arial.
        /// </summary>
        void SetFontText(Annotation a) {
            if (a is TextAnnotation) {
                TextAnnotation tempA = (TextAnnotation)a;
                txtFontValue.Text = tempA.AdjustFont.FontFamily.Name.ToString() + " " +
                   tempA.AdjustFont.Style.ToString() + " " + Math.Round(tempA.AdjustFont.Size).ToString("#.#");
            }
            if (a is MeasurementAnnotation) {
                MeasurementAnnotation tempMeasurement = (MeasurementAnnotation)a;
                txtFontValue.Text = tempMeasurement.AdjustFont.FontFamily.Name.ToString() + " " +
                   tempMeasurement.AdjustFont.Style.ToString() + " " + Math.Round(tempMeasurement.AdjustFont.Size).ToString("#.#");
            }
        }
        #endregion

        /// <summary>
        /// Each radio click raises CheckedChanged for both the button being unchecked and the one
        /// being checked; both runs read the same final state, so the annotation ends with the
        /// alignment of the checked button.
        /// </summary>
        private void rbTxtAlign_CheckedChanged(object sender, EventArgs e) {
            if (inUpdate) return;
            TextAnnotation ta = activeAnnotation as TextAnnotation;
            if (ta != null) {
                originalAnnotation = ta.Replicate();
                if (rbTxtLeft.Checked) {
                    ta.Align = TextAnnotation.TextAlign.Left;
                } else if (rbTxtMiddle.Checked) {
                    ta.Align = TextAnnotation.TextAlign.Middle;
                } else {
                    ta.Align = TextAnnotation.TextAlign.Right;
                }
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Maps the checked bullet radio to BulletStyle, with Number as the fallback; like
        /// alignment, it runs once per changed radio button and settles on the checked one.
        /// </summary>
        private void rbBulletType_CheckedChanged(object sender, EventArgs e) {
            if (inUpdate) return;
            BulletListAnnotation bla = activeAnnotation as BulletListAnnotation;
            if (bla != null) {
                originalAnnotation = bla.Replicate();
                if (rbDot.Checked) {
                    bla.BulletStyle = BulletType.Dot;
                } else if (rbDash.Checked) {
                    bla.BulletStyle = BulletType.Dash;
                } else {
                    bla.BulletStyle = BulletType.Number;
                }
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        #region Spin Edit button press handling to allow autorepeat

        /// <summary>
        /// handle button press events for the spin edit control
        /// </summary>
        /// <param name="sender">SpinEdit object</param>
        /// <param name="e">event data containing event arguments with the edit button that is pressed</param>
        private void spinEdit_Properties_ButtonPressed(object sender, ButtonPressedEventArgs e) {
            // Forwards the pressed button's kind so the step logic can be shared by both spin
            // editors.
            this.HandleSpinEditProperties_ButtonPressed(sender as SpinEdit, e.Button.Kind);
        }

        /// <summary>
        /// handle button press events for the spin edit control
        /// </summary>
        /// <param name="editor">the spinEdit control whose button is pressed</param>
        /// <param name="buttonKind">which edit button was pressed</param>
        private void HandleSpinEditProperties_ButtonPressed(SpinEdit editor, ButtonPredefines buttonKind) {
            decimal newValue;
            if (buttonKind == ButtonPredefines.SpinLeft || buttonKind == ButtonPredefines.Down) {
                newValue = (decimal)editor.EditValue - editor.Properties.Increment;
                if (newValue < editor.Properties.MinValue) {
                    return;
                }
                editor.EditValue = newValue;
            }
            if (buttonKind == ButtonPredefines.SpinRight || buttonKind == ButtonPredefines.Up) {
                newValue = (decimal)editor.EditValue + editor.Properties.Increment;
                if (newValue > editor.Properties.MaxValue) {
                    return;
                }
                editor.EditValue = newValue;
            }
        }
        #endregion

        /// <summary>
        /// Copies the bullet spacing into a bullet-list annotation and notifies; other text
        /// annotations are ignored.
        /// </summary>
        private void nudBulletSpace_ValueChanged(object sender, EventArgs e) {
            if (inUpdate) return;
            BulletListAnnotation bla = activeAnnotation as BulletListAnnotation;
            if (bla != null) {
                originalAnnotation = bla.Replicate();
                bla.BulletSpacing = (float)nudBulletSpace.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Copies the line spacing into a bullet-list annotation and notifies, the same way bullet
        /// spacing does.
        /// </summary>
        private void nudLineSpace_ValueChanged(object sender, EventArgs e) {
            if (inUpdate) return;
            BulletListAnnotation bla = activeAnnotation as BulletListAnnotation;
            if (bla != null) {
                originalAnnotation = bla.Replicate();
                bla.LineSpacing = (float)nudLineSpace.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Arrow keys nudge the active annotation when no text editor has focus; returning true
        /// marks the key as handled so the focused control does not also move. All other keys go to
        /// the base processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            Control focusedControl;
            bool focusedText;
            CheckFocus(out focusedControl, out focusedText);

            if (!focusedText) {
                if (activeAnnotation != null) {
                    switch (keyData) {
                        case Keys.Left:
                        case Keys.Right:
                        case Keys.Up:
                        case Keys.Down:
                            NudgeAnnotation(keyData);
                            return true;
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The helper is created on first use and calls back into DoNudgeAnnotation with offsets.
        /// Locking on the helper serialises key hits with the DoNudgeComplete call that ends each
        /// nudge.
        /// </summary>
        protected void NudgeAnnotation(Keys keyData) {
            if (_nudgeHelper == null) {
                _nudgeHelper = new ArrowNudgeHelper(_logger, DoNudgeAnnotation);
            }
            lock (_nudgeHelper) {
                _nudgeHelper.NudgeKeyHit(keyData);
            }
        }

        /// <summary>
        /// True when the display point maps to an image point inside the image, bounds included;
        /// for a 512x512 image, (512,0) is valid and (513,0) or (-1,0) is not. An unmappable point
        /// is invalid.
        /// </summary>
        protected bool IsValidImagePoint(PointF ptDsp) {
            PointF? ptImg = _targetControl.DisplayToImage(ptDsp);
            if (ptImg == null) {
                return false;
            }
            PointF pt = (PointF)ptImg;
            if ((pt.X < 0) || (pt.Y < 0)) {
                return false;
            }
            System.Drawing.SizeF imgSize = _targetControl.ImageSize;
            if (pt.X > imgSize.Width || pt.Y > imgSize.Height) {
                return false;
            }
            return true;
        }

        private ArrowNudgeHelper _nudgeHelper;
        /// <summary>
        /// Applies one nudge of dx, dy in screen units. Validity is tested on the average point for
        /// polygons and polylines and on the anchor otherwise; when that test passes, the anchor
        /// and every stored screen point shift by the same offset. It uses Invoke for the
        /// notification, so it can run off the UI thread.
        /// </summary>
        private void DoNudgeAnnotation(float dx, float dy) {
            try {
                PolygonAnnotation polyAn = activeAnnotation as PolygonAnnotation;
                PolylineAnnotation losAn = activeAnnotation as PolylineAnnotation;
                PointF anPointSource;
                if (polyAn != null) {
                    anPointSource = polyAn.AveragePointScreen;
                }
                else if (losAn != null) {
                    anPointSource = losAn.AveragePointScreen;
                }
                else {
                    anPointSource = activeAnnotation.AnchorScreen;
                }
                PointF anPoint = new PointF(anPointSource.X + dx, anPointSource.Y + dy);
                // A nudge that would take the test point outside the image is dropped, and the
                // annotation does not move.
                if (IsValidImagePoint(anPoint)) {
                    anPoint = new PointF(activeAnnotation.AnchorScreen.X + dx, activeAnnotation.AnchorScreen.Y + dy);
                    originalAnnotation = activeAnnotation.Replicate();
                    activeAnnotation.AnchorScreen = anPoint;
                    if (polyAn != null) {
                        for (int i = 0; i < polyAn.PointsScreen.Length; i++) {
                            polyAn.PointsScreen[i] = new PointF(polyAn.PointsScreen[i].X + dx, polyAn.PointsScreen[i].Y + dy);
                        }
                    }
                    if (losAn != null) {
                        for (int i = 0; i < losAn.PointsScreen.Length; i++) {
                            losAn.PointsScreen[i] = new PointF(losAn.PointsScreen[i].X + dx, losAn.PointsScreen[i].Y + dy);
                        }
                    }
                    _annotationContainer.CompleteScreenAdjustment(activeAnnotation);
                    Invoke(new Action(
                           () => {
                               if (activeAnnotation.IsROI) {
                                   ((Roi)activeAnnotation).Volatile = true;
                               }
                               NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                           }
                    ));
                }
            }
            catch (System.Exception) {
            }
            // Runs after the try block whether or not the nudge succeeded, so the helper is always
            // told the nudge is finished.
            lock(_nudgeHelper) {
                _nudgeHelper.DoNudgeComplete();
            }
        }//DoNudgeAnnotation

        /// <summary>
        /// Switching coordinate mode re-reads the location and size fields from the annotation in
        /// the new units.
        /// </summary>
        private void chkImageCoords_CheckedChanged(object sender, EventArgs e) {
            showImageCoords = chkImageCoords.Checked;
            UpdateControls();
        }

        /// <summary>
        /// Replaces the settings used for the custom color palette by the color button.
        /// </summary>
        public void SetSharedPreferences(AppSettingsShared appSettingsShared) {
            _appSettingsShared = appSettingsShared;
        }

        private bool _touchUIMode;
        private int _minWidth;
        private int _minHeightStd;
        private int _minHeightAdv;
        /// <summary>
        /// Minimum height enforced in touch mode each time the window becomes visible.
        /// </summary>
        private const int _minHeightTouch = 400;
        /// <summary>
        /// Every resize re-runs the layout so the text panel absorbs the new height.
        /// </summary>
        private void TextAnnotationPropertiesDialog_Resize(object sender, EventArgs e) {
            UpdateControls();
        }

        /// <summary>
        /// Lets the container react to the dialog's movement.
        /// </summary>
        private void TextAnnotationPropertiesDialog_Move(object sender, EventArgs e) {
            _annotationContainer.PropertiesDialogMove(this);
        }

        private void TextAnnotationPropertiesDialog_LocationChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Builds the fixed touch layout: Segoe UI 14.25 on the labels and editors, panels 480 wide
        /// stacked from the top, and the color (160) and font (320) panels side by side. The text
        /// area leaves room for four lines of the measured height, and the final form height is the
        /// advanced panel's bottom plus the non-client height saved in temp.
        /// </summary>
        private void SetupForTouch() {
            this.SuspendLayout();
            int temp = this.Height - this.ClientRectangle.Height;
            this.Width = 500;
            int charHeight;
            Font newFont = new Font("Segoe UI", 14.25f);

            // A sample with tall and descending letters gives a line height for the new font; four
            // times that reserves room for four text lines.
            Size sz = TextRenderer.MeasureText("XyX", newFont);
            charHeight = 4 * sz.Height;
            int diff = pnlTextEntry.Height - rtbText.Height;
            int tempHeight = pnlText.Height - (pnlTextEntry.Height - lblText.Height);

            lblText.Font = newFont;
            lblText.Location = new Point(20, 5);
            pnlTextEntry.Location = new Point(9, lblText.Bottom);
            pnlTextEntry.Font = newFont;
            rtbText.Location = new Point(3, 3);
            rtbText.Font = newFont;

            pnlText.Location = new Point(0, 3);
            pnlText.Size = new Size(480, tempHeight + diff + charHeight + lblText.Height);

            pnlAlignment.Size = new Size(480, 80);
            pnlAlignment.Location = new Point(0, pnlText.Bottom);
            gbTxtAlign.Font = newFont;
            gbTxtAlign.Size = new Size(465, 74);
            gbTxtAlign.Location = new Point(12, 4);
            rbTxtLeft.Font = newFont;
            rbTxtLeft.Location = new Point(6, 32);
            rbTxtMiddle.Font = newFont;
            rbTxtMiddle.Location = new Point(73, 32);
            rbTxtRight.Font = newFont;
            rbTxtRight.Location = new Point(168, 32);

            pnlBullets.Size = new Size(480, 160);
            pnlBullets.Location = new Point(0, pnlText.Bottom);
            gbBulletType.Font = newFont;
            gbBulletType.Size = new Size(465, 74);
            gbBulletType.Location = new Point(12, 4);
            rbDot.Font = newFont;
            rbDot.Location = new Point(70, 32);
            rbDash.Font = newFont;
            rbDash.Location = new Point(rbDot.Right + 25, 32);
            rbNumber.Font = newFont;
            rbNumber.Location = new Point(rbDash.Right + 25, 32);

            lblSpacing.Font = newFont;
            lblSpacing.Location = new Point(12, gbBulletType.Bottom + 4);

            lblBulletSpace.Font = newFont;
            lblBulletSpace.Location = new Point(40, lblSpacing.Bottom + 8);
            nudBulletSpace.Font = newFont;
            nudBulletSpace.Size = new Size(110, 48);
            nudBulletSpace.Location = new Point(lblBulletSpace.Right + 5, lblBulletSpace.Top - 10);

            lblLineSpace.Font = newFont;
            lblLineSpace.Location = new Point(nudBulletSpace.Right + 40, lblBulletSpace.Top);
            nudLineSpace.Font = newFont;
            nudLineSpace.Size = new Size(110, 48);
            nudLineSpace.Location = new Point(lblLineSpace.Right + 5, lblBulletSpace.Top - 10);

            pnlColor.Size = new Size(160, 50);
            pnlColor.Location = new Point(0, pnlBullets.Bottom);

            labelColor.Location = new Point(20, 9);
            labelColor.Font = newFont;
            btnColor.Location = new Point(109, 8);
            btnColor.Size = new Size(33, 32);

            pnlFont.Size = new Size(320, 50);
            pnlFont.Location = new Point(160, pnlBullets.Bottom);
            lblFont.Font = newFont;
            lblFont.Location = new Point(20, 9);
            txtFontValue.Font = newFont;
            txtFontValue.Location = new Point(79, 9);
            txtFontValue.Size = new Size(137, 26);
            txtFontValue.BackColor = Color.AliceBlue;
            btnFont.Font = newFont;
            btnFont.Location = new Point(242, 3);
            btnFont.Size = new Size(50, 42);

            // The placement panel sits under the font row, and the advanced panel sits under it,
            // so the form height can be taken from the advanced panel's bottom.
            _pnlTouchPlacement.Location = new System.Drawing.Point(0, pnlFont.Bottom);
            
            pnlAdvTools.Location = new Point(0, _pnlTouchPlacement.Bottom);
            this.Height = pnlAdvTools.Bottom + temp;

            this.ResumeLayout(false);
        }//SetupForTouch()


        /// <summary>
        /// Handles touch placement buttons for a text annotation. Move actions shift the anchor by
        /// one image unit and map it to the screen. Width and height actions change the image-space
        /// size by one unit and map a box around the anchor to get the screen size. The annotation
        /// is completed, notified as a move and re-laid out; any other action throws.
        /// </summary>
        private void _pnlTouchPlacement_PlacementChangeRequest(object sender, PlacementAction action) {
            TextAnnotation an = activeAnnotation as TextAnnotation;
            if (an != null) {
                originalAnnotation = an.Replicate();
                PointF ptCtr = PointF.Empty;
                if (action == PlacementAction.MoveUp ||
                    action == PlacementAction.MoveDown ||
                    action == PlacementAction.MoveLeft ||
                    action == PlacementAction.MoveRight) {
                    // The anchor is taken in image space, so each press moves one image pixel
                    // whatever the zoom.
                    PointF anCntr = (PointF)an.AnchorImage;
                    switch (action) {
                        case PlacementAction.MoveUp: {
                                ptCtr = anCntr.Offset(0, -1);
                                break;
                            }
                        case PlacementAction.MoveDown: {
                                ptCtr = anCntr.Offset(0, 1);
                                break;
                            }
                        case PlacementAction.MoveLeft: {
                                ptCtr = anCntr.Offset(-1, 0);
                                break;
                            }
                        case PlacementAction.MoveRight: {
                                ptCtr = anCntr.Offset(1, 0);
                                break;
                            }
                        default: {
                                break;
                            }
                    }
                    an.AnchorScreen = (PointF)_annotationContainer.TargetControl.ImageToDisplay(ptCtr);
                } else {
                    if (action == PlacementAction.WidthPlus ||
                        action == PlacementAction.WidthMinus) {
                        float w = an.WidthImage;
                        switch (action) {
                            case PlacementAction.WidthPlus: {
                                    w += 1;
                                    break;
                                }
                            case PlacementAction.WidthMinus: {
                                    // A width decrease applies only while the result stays
                                    // strictly above MinimumSizeImage; with width 10 and minimum
                                    // 9, the width stays 10.
                                    if (w - 1 > an.MinimumSizeImage) {
                                        w -= 1;
                                    }
                                    break;
                                }
                        }
                        // Corners of a box of the new width around the image anchor are mapped to
                        // the display, and their horizontal distance becomes the screen width.
                        PointF ptWTL = new PointF((float)(an.AnchorImage.Value.X - w / 2.0F), (float)(an.AnchorImage.Value.Y - an.HeightImage / 2.0F));
                        PointF ptWBR = new PointF((float)(an.AnchorImage.Value.X + w / 2.0F), (float)(an.AnchorImage.Value.Y + an.HeightImage / 2.0F));
                        PointF? ptWTLDsp = an.Container.TargetControl.ImageToDisplay(ptWTL);
                        PointF ptWTLDspVal = (PointF)ptWTLDsp;
                        PointF? ptWBRDsp = an.Container.TargetControl.ImageToDisplay(ptWBR);
                        PointF ptWBRDspVal = (PointF)ptWBRDsp;
                        an.Width = Math.Abs(ptWBRDspVal.X - ptWTLDspVal.X);
                    } else if (action == PlacementAction.HeightPlus ||
                        action == PlacementAction.HeightMinus) {
                        float h = an.HeightImage;
                        switch (action) {
                            case PlacementAction.HeightPlus: {
                                    h += 1;
                                    break;
                                }
                            case PlacementAction.HeightMinus: {
                                    // A height decrease applies while the result is at least
                                    // MinimumSizeImage; with height 10 and minimum 9, the height
                                    // becomes 9.
                                    if (h - 1 >= an.MinimumSizeImage) {
                                        h -= 1;
                                    }
                                    break;
                                }
                        }
                        PointF ptHTL = new PointF((float)(an.AnchorImage.Value.X - an.WidthImage / 2.0F), (float)(an.AnchorImage.Value.Y - h / 2.0F));
                        PointF ptHBR = new PointF((float)(an.AnchorImage.Value.X + an.WidthImage / 2.0F), (float)(an.AnchorImage.Value.Y + h / 2.0F));
                        PointF? ptHTLDsp = an.Container.TargetControl.ImageToDisplay(ptHTL);
                        PointF ptHTLDspVal = (PointF)ptHTLDsp;
                        PointF? ptHBRDsp = an.Container.TargetControl.ImageToDisplay(ptHBR);
                        PointF ptHBRDspVal = (PointF)ptHBRDsp;
                        an.Height = Math.Abs(ptHBRDspVal.Y - ptHTLDspVal.Y);
                    } else {
                        throw new Exception("RoiPropertiesDialog._pnlTouchPlacement_PlacementChangeRequest - Unrecognized action");
                    }
                }
                _annotationContainer.CompleteScreenAdjustment(an);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
                UpdateControls();
            }
        }//_pnlTouchPlacement_PlacementChangeRequest

        /// <summary>
        /// Runs the spell checker over the full text and writes the result back; the assignment
        /// raises TextChanged, which pushes the corrected lines into the annotation through
        /// HandleTextChanged.
        /// </summary>
        private void OnSpellCheck(Object sender, EventArgs args) {
            string str = ((SpellCheckerBase)spellChecker).Check(rtbText.Text);
            rtbText.Text = str;

        } //OnSpellCheck

        #region Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Disposes the designer's component container, which holds the spell checker.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring. Among its settings, KeyPreview routes keys to the form
        /// handler first, TopMost stays on until Load clears it, and each value-changed event is
        /// connected to the handlers above.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextAnnotationPropertiesDialog));
            DevExpress.XtraSpellChecker.OptionsSpelling optionsSpelling1 = new DevExpress.XtraSpellChecker.OptionsSpelling();
            DevExpress.XtraSpellChecker.OptionsSpelling optionsSpelling2 = new DevExpress.XtraSpellChecker.OptionsSpelling();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.KeyShortcut keyShortcut1 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions2 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject7 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions3 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.KeyShortcut keyShortcut2 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject9 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject10 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject11 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject12 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions4 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject13 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject14 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject15 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject16 = new DevExpress.Utils.SerializableAppearanceObject();
            this.nudWidth = new System.Windows.Forms.NumericUpDown();
            this.nudHeight = new System.Windows.Forms.NumericUpDown();
            this.nudAngle = new System.Windows.Forms.NumericUpDown();
            this.lblAngle = new System.Windows.Forms.Label();
            this.pnlAdvTools = new System.Windows.Forms.Panel();
            this.chkImageCoords = new System.Windows.Forms.CheckBox();
            this.cbActiveAnnot = new System.Windows.Forms.ComboBox();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblCenter = new System.Windows.Forms.Label();
            this.lblY = new System.Windows.Forms.Label();
            this.lblX = new System.Windows.Forms.Label();
            this.nudLocX = new System.Windows.Forms.NumericUpDown();
            this.nudLocY = new System.Windows.Forms.NumericUpDown();
            this.btnFont = new System.Windows.Forms.Button();
            this.btnColor = new System.Windows.Forms.Button();
            this.btnHidden = new System.Windows.Forms.Button();
            this.pnlColor = new System.Windows.Forms.Panel();
            this.labelColor = new System.Windows.Forms.Label();
            this.pnlText = new System.Windows.Forms.Panel();
            this.lblText = new System.Windows.Forms.Label();
            this.pnlTextEntry = new System.Windows.Forms.Panel();
            this.rtbText = new System.Windows.Forms.RichTextBox();
            this.gbTxtAlign = new System.Windows.Forms.GroupBox();
            this.rbTxtRight = new System.Windows.Forms.RadioButton();
            this.rbTxtMiddle = new System.Windows.Forms.RadioButton();
            this.rbTxtLeft = new System.Windows.Forms.RadioButton();
            this.pnlFont = new System.Windows.Forms.Panel();
            this.txtFontValue = new System.Windows.Forms.TextBox();
            this.lblFont = new System.Windows.Forms.Label();
            this.pnlAlignment = new System.Windows.Forms.Panel();
            this.pnlBullets = new System.Windows.Forms.Panel();
            this.lblLineSpace = new System.Windows.Forms.Label();
            this.nudLineSpace = new DevExpress.XtraEditors.SpinEdit();
            this.lblSpacing = new System.Windows.Forms.Label();
            this.lblBulletSpace = new System.Windows.Forms.Label();
            this.nudBulletSpace = new DevExpress.XtraEditors.SpinEdit();
            this.gbBulletType = new System.Windows.Forms.GroupBox();
            this.rbNumber = new System.Windows.Forms.RadioButton();
            this.rbDash = new System.Windows.Forms.RadioButton();
            this.rbDot = new System.Windows.Forms.RadioButton();
            this.spellChecker = new DevExpress.XtraSpellChecker.SpellChecker(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.nudWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudAngle)).BeginInit();
            this.pnlAdvTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocY)).BeginInit();
            this.pnlColor.SuspendLayout();
            this.pnlText.SuspendLayout();
            this.pnlTextEntry.SuspendLayout();
            this.gbTxtAlign.SuspendLayout();
            this.pnlFont.SuspendLayout();
            this.pnlAlignment.SuspendLayout();
            this.pnlBullets.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudLineSpace.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBulletSpace.Properties)).BeginInit();
            this.gbBulletType.SuspendLayout();
            this.SuspendLayout();
            // 
            // nudWidth
            // 
            this.nudWidth.DecimalPlaces = 2;
            resources.ApplyResources(this.nudWidth, "nudWidth");
            this.nudWidth.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudWidth.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudWidth.Name = "nudWidth";
            this.nudWidth.ValueChanged += new System.EventHandler(this.nudWidth_ValueChanged);
            // 
            // nudHeight
            // 
            this.nudHeight.DecimalPlaces = 2;
            resources.ApplyResources(this.nudHeight, "nudHeight");
            this.nudHeight.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudHeight.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudHeight.Name = "nudHeight";
            this.nudHeight.ValueChanged += new System.EventHandler(this.nudHeight_ValueChanged);
            // 
            // nudAngle
            // 
            this.nudAngle.DecimalPlaces = 1;
            resources.ApplyResources(this.nudAngle, "nudAngle");
            this.nudAngle.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nudAngle.Name = "nudAngle";
            this.nudAngle.ValueChanged += new System.EventHandler(this.nudAngle_ValueChanged);
            // 
            // lblAngle
            // 
            resources.ApplyResources(this.lblAngle, "lblAngle");
            this.lblAngle.Name = "lblAngle";
            // 
            // pnlAdvTools
            // 
            this.pnlAdvTools.Controls.Add(this.chkImageCoords);
            this.pnlAdvTools.Controls.Add(this.cbActiveAnnot);
            this.pnlAdvTools.Controls.Add(this.lblSize);
            this.pnlAdvTools.Controls.Add(this.lblCenter);
            this.pnlAdvTools.Controls.Add(this.lblY);
            this.pnlAdvTools.Controls.Add(this.lblX);
            this.pnlAdvTools.Controls.Add(this.nudLocX);
            this.pnlAdvTools.Controls.Add(this.nudLocY);
            this.pnlAdvTools.Controls.Add(this.nudWidth);
            this.pnlAdvTools.Controls.Add(this.nudHeight);
            this.pnlAdvTools.Controls.Add(this.nudAngle);
            this.pnlAdvTools.Controls.Add(this.lblAngle);
            resources.ApplyResources(this.pnlAdvTools, "pnlAdvTools");
            this.pnlAdvTools.Name = "pnlAdvTools";
            // 
            // chkImageCoords
            // 
            resources.ApplyResources(this.chkImageCoords, "chkImageCoords");
            this.chkImageCoords.Name = "chkImageCoords";
            this.chkImageCoords.UseVisualStyleBackColor = true;
            this.chkImageCoords.CheckedChanged += new System.EventHandler(this.chkImageCoords_CheckedChanged);
            // 
            // cbActiveAnnot
            // 
            this.cbActiveAnnot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbActiveAnnot.FormattingEnabled = true;
            resources.ApplyResources(this.cbActiveAnnot, "cbActiveAnnot");
            this.cbActiveAnnot.Name = "cbActiveAnnot";
            this.cbActiveAnnot.SelectedIndexChanged += new System.EventHandler(this.cbActiveAnnot_SelectedIndexChanged);
            // 
            // lblSize
            // 
            resources.ApplyResources(this.lblSize, "lblSize");
            this.lblSize.Name = "lblSize";
            // 
            // lblCenter
            // 
            resources.ApplyResources(this.lblCenter, "lblCenter");
            this.lblCenter.Name = "lblCenter";
            // 
            // lblY
            // 
            resources.ApplyResources(this.lblY, "lblY");
            this.lblY.Name = "lblY";
            // 
            // lblX
            // 
            resources.ApplyResources(this.lblX, "lblX");
            this.lblX.Name = "lblX";
            // 
            // nudLocX
            // 
            this.nudLocX.DecimalPlaces = 2;
            resources.ApplyResources(this.nudLocX, "nudLocX");
            this.nudLocX.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudLocX.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudLocX.Name = "nudLocX";
            this.nudLocX.ValueChanged += new System.EventHandler(this.nudLocX_ValueChanged);
            // 
            // nudLocY
            // 
            this.nudLocY.DecimalPlaces = 2;
            resources.ApplyResources(this.nudLocY, "nudLocY");
            this.nudLocY.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudLocY.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudLocY.Name = "nudLocY";
            this.nudLocY.ValueChanged += new System.EventHandler(this.nudLocY_ValueChanged);
            // 
            // btnFont
            // 
            resources.ApplyResources(this.btnFont, "btnFont");
            this.btnFont.Name = "btnFont";
            this.btnFont.Click += new System.EventHandler(this.btnFont_Click);
            // 
            // btnColor
            // 
            resources.ApplyResources(this.btnColor, "btnColor");
            this.btnColor.Name = "btnColor";
            this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnHidden
            // 
            this.btnHidden.BackColor = System.Drawing.Color.Transparent;
            this.btnHidden.ForeColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnHidden, "btnHidden");
            this.btnHidden.Name = "btnHidden";
            this.btnHidden.UseVisualStyleBackColor = false;
            // 
            // pnlColor
            // 
            this.pnlColor.Controls.Add(this.labelColor);
            this.pnlColor.Controls.Add(this.btnColor);
            resources.ApplyResources(this.pnlColor, "pnlColor");
            this.pnlColor.Name = "pnlColor";
            // 
            // labelColor
            // 
            resources.ApplyResources(this.labelColor, "labelColor");
            this.labelColor.Name = "labelColor";
            // 
            // pnlText
            // 
            this.pnlText.Controls.Add(this.lblText);
            this.pnlText.Controls.Add(this.pnlTextEntry);
            resources.ApplyResources(this.pnlText, "pnlText");
            this.pnlText.Name = "pnlText";
            // 
            // lblText
            // 
            resources.ApplyResources(this.lblText, "lblText");
            this.lblText.Name = "lblText";
            // 
            // pnlTextEntry
            // 
            this.pnlTextEntry.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTextEntry.Controls.Add(this.rtbText);
            resources.ApplyResources(this.pnlTextEntry, "pnlTextEntry");
            this.pnlTextEntry.Name = "pnlTextEntry";
            // 
            // rtbText
            // 
            this.rtbText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.rtbText, "rtbText");
            this.rtbText.Name = "rtbText";
            this.spellChecker.SetSpellCheckerOptions(this.rtbText, optionsSpelling1);
            this.rtbText.TextChanged += new System.EventHandler(this.rtbText_TextChanged);
            // 
            // gbTxtAlign
            // 
            this.gbTxtAlign.Controls.Add(this.rbTxtRight);
            this.gbTxtAlign.Controls.Add(this.rbTxtMiddle);
            this.gbTxtAlign.Controls.Add(this.rbTxtLeft);
            resources.ApplyResources(this.gbTxtAlign, "gbTxtAlign");
            this.gbTxtAlign.Name = "gbTxtAlign";
            this.gbTxtAlign.TabStop = false;
            // 
            // rbTxtRight
            // 
            resources.ApplyResources(this.rbTxtRight, "rbTxtRight");
            this.rbTxtRight.Name = "rbTxtRight";
            this.rbTxtRight.TabStop = true;
            this.rbTxtRight.UseVisualStyleBackColor = true;
            this.rbTxtRight.CheckedChanged += new System.EventHandler(this.rbTxtAlign_CheckedChanged);
            // 
            // rbTxtMiddle
            // 
            resources.ApplyResources(this.rbTxtMiddle, "rbTxtMiddle");
            this.rbTxtMiddle.Name = "rbTxtMiddle";
            this.rbTxtMiddle.TabStop = true;
            this.rbTxtMiddle.UseVisualStyleBackColor = true;
            this.rbTxtMiddle.CheckedChanged += new System.EventHandler(this.rbTxtAlign_CheckedChanged);
            // 
            // rbTxtLeft
            // 
            resources.ApplyResources(this.rbTxtLeft, "rbTxtLeft");
            this.rbTxtLeft.Name = "rbTxtLeft";
            this.rbTxtLeft.TabStop = true;
            this.rbTxtLeft.UseVisualStyleBackColor = true;
            this.rbTxtLeft.CheckedChanged += new System.EventHandler(this.rbTxtAlign_CheckedChanged);
            // 
            // pnlFont
            // 
            this.pnlFont.Controls.Add(this.txtFontValue);
            this.pnlFont.Controls.Add(this.lblFont);
            this.pnlFont.Controls.Add(this.btnFont);
            resources.ApplyResources(this.pnlFont, "pnlFont");
            this.pnlFont.Name = "pnlFont";
            // 
            // txtFontValue
            // 
            this.txtFontValue.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtFontValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtFontValue, "txtFontValue");
            this.txtFontValue.Name = "txtFontValue";
            this.txtFontValue.ReadOnly = true;
            this.spellChecker.SetSpellCheckerOptions(this.txtFontValue, optionsSpelling2);
            // 
            // lblFont
            // 
            resources.ApplyResources(this.lblFont, "lblFont");
            this.lblFont.Name = "lblFont";
            // 
            // pnlAlignment
            // 
            this.pnlAlignment.Controls.Add(this.gbTxtAlign);
            resources.ApplyResources(this.pnlAlignment, "pnlAlignment");
            this.pnlAlignment.Name = "pnlAlignment";
            // 
            // pnlBullets
            // 
            this.pnlBullets.Controls.Add(this.lblLineSpace);
            this.pnlBullets.Controls.Add(this.nudLineSpace);
            this.pnlBullets.Controls.Add(this.lblSpacing);
            this.pnlBullets.Controls.Add(this.lblBulletSpace);
            this.pnlBullets.Controls.Add(this.nudBulletSpace);
            this.pnlBullets.Controls.Add(this.gbBulletType);
            resources.ApplyResources(this.pnlBullets, "pnlBullets");
            this.pnlBullets.Name = "pnlBullets";
            // 
            // lblLineSpace
            // 
            resources.ApplyResources(this.lblLineSpace, "lblLineSpace");
            this.lblLineSpace.Name = "lblLineSpace";
            // 
            // nudLineSpace
            // 
            resources.ApplyResources(this.nudLineSpace, "nudLineSpace");
            this.nudLineSpace.Name = "nudFillTransp";
            this.nudLineSpace.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudLineSpace.Properties.Appearance.Font")));
            this.nudLineSpace.Properties.Appearance.Options.UseFont = true;
            this.nudLineSpace.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudLineSpace.Properties.Buttons"))), resources.GetString("nudLineSpace.Properties.Buttons1"), ((int)(resources.GetObject("nudLineSpace.Properties.Buttons2"))), ((bool)(resources.GetObject("nudLineSpace.Properties.Buttons3"))), ((bool)(resources.GetObject("nudLineSpace.Properties.Buttons4"))), ((bool)(resources.GetObject("nudLineSpace.Properties.Buttons5"))), editorButtonImageOptions1, keyShortcut1, serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("nudLineSpace.Properties.Buttons6"), resources.GetObject("nudLineSpace.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudLineSpace.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudLineSpace.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudLineSpace.Properties.Buttons10"))), resources.GetString("nudLineSpace.Properties.Buttons11"), ((int)(resources.GetObject("nudLineSpace.Properties.Buttons12"))), ((bool)(resources.GetObject("nudLineSpace.Properties.Buttons13"))), ((bool)(resources.GetObject("nudLineSpace.Properties.Buttons14"))), ((bool)(resources.GetObject("nudLineSpace.Properties.Buttons15"))), editorButtonImageOptions2, keyShortcut1, serializableAppearanceObject5, serializableAppearanceObject6, serializableAppearanceObject7, serializableAppearanceObject8, resources.GetString("nudLineSpace.Properties.Buttons16"), resources.GetObject("nudLineSpace.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudLineSpace.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudLineSpace.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudLineSpace.Properties.Buttons20"))))});
            this.nudLineSpace.Properties.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nudLineSpace.Properties.Mask.EditMask = resources.GetString("nudLineSpace.Properties.Mask.EditMask");
            this.nudLineSpace.Properties.MaxValue = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudLineSpace.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudLineSpace.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudLineSpace.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.nudLineSpace.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudLineSpace.ValueChanged += new System.EventHandler(this.nudLineSpace_ValueChanged);
            // 
            // lblSpacing
            // 
            resources.ApplyResources(this.lblSpacing, "lblSpacing");
            this.lblSpacing.Name = "lblSpacing";
            // 
            // lblBulletSpace
            // 
            resources.ApplyResources(this.lblBulletSpace, "lblBulletSpace");
            this.lblBulletSpace.Name = "lblBulletSpace";
            // 
            // nudBulletSpace
            // 
            resources.ApplyResources(this.nudBulletSpace, "nudBulletSpace");
            this.nudBulletSpace.Name = "nudFillTransp";
            this.nudBulletSpace.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudBulletSpace.Properties.Appearance.Font")));
            this.nudBulletSpace.Properties.Appearance.Options.UseFont = true;
            this.nudBulletSpace.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudBulletSpace.Properties.Buttons"))), resources.GetString("nudBulletSpace.Properties.Buttons1"), ((int)(resources.GetObject("nudBulletSpace.Properties.Buttons2"))), ((bool)(resources.GetObject("nudBulletSpace.Properties.Buttons3"))), ((bool)(resources.GetObject("nudBulletSpace.Properties.Buttons4"))), ((bool)(resources.GetObject("nudBulletSpace.Properties.Buttons5"))), editorButtonImageOptions3, keyShortcut2, serializableAppearanceObject9, serializableAppearanceObject10, serializableAppearanceObject11, serializableAppearanceObject12, resources.GetString("nudBulletSpace.Properties.Buttons6"), resources.GetObject("nudBulletSpace.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudBulletSpace.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudBulletSpace.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudBulletSpace.Properties.Buttons10"))), resources.GetString("nudBulletSpace.Properties.Buttons11"), ((int)(resources.GetObject("nudBulletSpace.Properties.Buttons12"))), ((bool)(resources.GetObject("nudBulletSpace.Properties.Buttons13"))), ((bool)(resources.GetObject("nudBulletSpace.Properties.Buttons14"))), ((bool)(resources.GetObject("nudBulletSpace.Properties.Buttons15"))), editorButtonImageOptions4, keyShortcut2, serializableAppearanceObject13, serializableAppearanceObject14, serializableAppearanceObject15, serializableAppearanceObject16, resources.GetString("nudBulletSpace.Properties.Buttons16"), resources.GetObject("nudBulletSpace.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudBulletSpace.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudBulletSpace.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudBulletSpace.Properties.Buttons20"))))});
            this.nudBulletSpace.Properties.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nudBulletSpace.Properties.Mask.EditMask = resources.GetString("nudBulletSpace.Properties.Mask.EditMask");
            this.nudBulletSpace.Properties.MaxValue = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudBulletSpace.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudBulletSpace.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudBulletSpace.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.nudBulletSpace.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudBulletSpace.ValueChanged += new System.EventHandler(this.nudBulletSpace_ValueChanged);
            // 
            // gbBulletType
            // 
            this.gbBulletType.Controls.Add(this.rbNumber);
            this.gbBulletType.Controls.Add(this.rbDash);
            this.gbBulletType.Controls.Add(this.rbDot);
            resources.ApplyResources(this.gbBulletType, "gbBulletType");
            this.gbBulletType.Name = "gbBulletType";
            this.gbBulletType.TabStop = false;
            // 
            // rbNumber
            // 
            resources.ApplyResources(this.rbNumber, "rbNumber");
            this.rbNumber.Name = "rbNumber";
            this.rbNumber.TabStop = true;
            this.rbNumber.UseVisualStyleBackColor = true;
            this.rbNumber.CheckedChanged += new System.EventHandler(this.rbBulletType_CheckedChanged);
            // 
            // rbDash
            // 
            resources.ApplyResources(this.rbDash, "rbDash");
            this.rbDash.Name = "rbDash";
            this.rbDash.TabStop = true;
            this.rbDash.UseVisualStyleBackColor = true;
            this.rbDash.CheckedChanged += new System.EventHandler(this.rbBulletType_CheckedChanged);
            // 
            // rbDot
            // 
            resources.ApplyResources(this.rbDot, "rbDot");
            this.rbDot.Name = "rbDot";
            this.rbDot.TabStop = true;
            this.rbDot.UseVisualStyleBackColor = true;
            this.rbDot.CheckedChanged += new System.EventHandler(this.rbBulletType_CheckedChanged);
            // 
            // spellChecker
            // 
            this.spellChecker.CheckAsYouTypeOptions.CheckControlsInParentContainer = true;
            this.spellChecker.Culture = new System.Globalization.CultureInfo("en-US");
            this.spellChecker.ParentContainer = this;
            this.spellChecker.SpellCheckMode = DevExpress.XtraSpellChecker.SpellCheckMode.AsYouType;
            this.spellChecker.SpellingFormType = DevExpress.XtraSpellChecker.SpellingFormType.Outlook;
            // 
            // TextAnnotationPropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.pnlBullets);
            this.Controls.Add(this.pnlAlignment);
            this.Controls.Add(this.pnlFont);
            this.Controls.Add(this.pnlText);
            this.Controls.Add(this.pnlColor);
            this.Controls.Add(this.btnHidden);
            this.Controls.Add(this.pnlAdvTools);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextAnnotationPropertiesDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextAnnotationPropertiesDialog_FormClosing);
            this.Load += new System.EventHandler(this.TextAnnotationPropertiesDialog_Load);
            this.LocationChanged += new System.EventHandler(this.TextAnnotationPropertiesDialog_LocationChanged);
            this.VisibleChanged += new System.EventHandler(this.TextAnnotationPropertiesDialog_VisibleChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextAnnotationPropertiesDialog_KeyDown);
            this.Move += new System.EventHandler(this.TextAnnotationPropertiesDialog_Move);
            this.Resize += new System.EventHandler(this.TextAnnotationPropertiesDialog_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.nudWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudAngle)).EndInit();
            this.pnlAdvTools.ResumeLayout(false);
            this.pnlAdvTools.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocY)).EndInit();
            this.pnlColor.ResumeLayout(false);
            this.pnlColor.PerformLayout();
            this.pnlText.ResumeLayout(false);
            this.pnlText.PerformLayout();
            this.pnlTextEntry.ResumeLayout(false);
            this.gbTxtAlign.ResumeLayout(false);
            this.gbTxtAlign.PerformLayout();
            this.pnlFont.ResumeLayout(false);
            this.pnlFont.PerformLayout();
            this.pnlAlignment.ResumeLayout(false);
            this.pnlBullets.ResumeLayout(false);
            this.pnlBullets.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudLineSpace.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBulletSpace.Properties)).EndInit();
            this.gbBulletType.ResumeLayout(false);
            this.gbBulletType.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Class members
        /// <summary>
        /// Designer-created controls; the nud fields for location, size and angle live on the
        /// advanced panel, and UpdateControls moves the panels holding the rest.
        /// </summary>
        NumericUpDown nudWidth;
        NumericUpDown nudHeight;
        Label lblAngle;
        NumericUpDown nudAngle;
        Panel pnlAdvTools;
        ComboBox cbActiveAnnot;
        NumericUpDown nudLocX;
        NumericUpDown nudLocY;
        Label lblX;
        Label lblY;
        Label lblCenter;
        Label lblSize;
        Button btnFont;
        Button btnColor;
        Button btnHidden;
        Panel pnlColor;
        Panel pnlText;
        Panel pnlFont;
        Label lblFont;
        Label labelColor;
        TextBox txtFontValue;
        GroupBox gbTxtAlign;
        RadioButton rbTxtRight;
        RadioButton rbTxtMiddle;
        RadioButton rbTxtLeft;
        Panel pnlAlignment;
        CheckBox chkImageCoords;
        RichTextBox rtbText;
        private Label lblText;
        private Panel pnlTextEntry;
        private Panel pnlBullets;
        private Label lblLineSpace;
        private Label lblSpacing;
        private Label lblBulletSpace;
        private GroupBox gbBulletType;
        private RadioButton rbNumber;
        private RadioButton rbDash;
        private RadioButton rbDot;
        /// <summary>
        /// DevExpress spin editors whose buttons step the value through
        /// HandleSpinEditProperties_ButtonPressed, within their MinValue and MaxValue.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit nudBulletSpace;
        private DevExpress.XtraEditors.SpinEdit nudLineSpace;
        private DevExpress.XtraSpellChecker.SpellChecker spellChecker;
        #endregion
    }
}
