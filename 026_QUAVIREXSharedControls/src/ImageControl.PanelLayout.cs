/*
 * Lays out an image-viewing user control as a centered vertical stack: an optional toolbar row,
 * the imageZoomPan image surface, and optional playback and feedback panels below it. SetImage
 * hands each frame to imageZoomPan and re-runs AdjustPanels only when the frame size changes.
 * RefreshLayout, the Load event and the VisibleImageRectangleChanged handler also re-run it.
 * LayoutImageControlPanel builds the toolbar left to right from feature flags and sizes it, and
 * AdjustPanels then reads that size to stack and center everything. The two share
 * _imageControlsInitialized, which LayoutImageControlPanel sets at its end, so AdjustPanels calls
 * AdjustImageControlPanel only after the toolbar has been built once.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using DevExpress.XtraCharts;

using System.Diagnostics;
using Hierarchy;
using DevExpress.XtraEditors.Mask;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using Image = System.Drawing.Image;
using Emgu.CV.Structure;
using Emgu.CV.XPhoto;
using System.Diagnostics.Eventing.Reader;
using QUAVIREX.AutoAssetAlarm;

using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using System.Net.Mime;

using QUAVIREX.Common;
using System.Security;
using System.Windows;
using QUAVIREX.Common.Graphics;
using DevExpress.Skins;

namespace QUAVIREX.Shared.Controls {
     public partial class ImageControl : System.Windows.Forms.UserControl {
         /// <summary>
         /// Passes a new frame to the image surface, forwards its index to the annotation container
         /// when asked to, and re-stacks the panels only when the frame's width or height differs
         /// from the last frame that triggered a layout.
         /// </summary>
         public void SetImage(uint? idx, DateTime? date, System.Drawing.Image bmp, ushort dataBits, ushort[] pixelValues, enFrameOrientation frameOrientation) {
            // When updates are skipped the whole call returns early. That includes the size
            // tracking, so _prevImageWidth/_prevImageHeight keep their old values and a later
            // frame of a new size still triggers a relayout.
            if (_skipUpdates) return;

            ushort imageWidth  = (ushort)bmp.Width;
            ushort imageHeight = (ushort)bmp.Height;

            // The frame goes to imageZoomPan before any relayout, so AdjustPanels below works
            // against the state imageZoomPan holds after taking this frame.
            imageZoomPan.NewImage(idx, date, bmp, dataBits, pixelValues, frameOrientation);
            // The index is forwarded only when announcing is enabled, idx is not null and a
            // container exists. A null idx or a missing container leaves the container's current
            // index unchanged.
            if (_announceFrameIndex && idx.HasValue) {
                if (_annotationContainer != null)
                    _annotationContainer.CurrentFrameIndex = idx.Value;
            }


            // For example, two 640x480 frames in a row cause one layout at most, and a following
            // 1280x720 frame runs AdjustPanels and stores 1280 and 720 as the new reference size.
            if (_prevImageWidth != imageWidth || _prevImageHeight != imageHeight ) {
                AdjustPanels();
                _prevImageWidth  = imageWidth;
                _prevImageHeight = imageHeight;
            }
        }

        /// <summary>
        /// Delegates to imageZoomPan only. The stored previous size is not reset, so after a clear,
        /// a frame with the same size as before does not trigger AdjustPanels.
        /// </summary>
        public void ClearImage() {
            imageZoomPan.ClearImage();
        }

        /// <summary>
        /// Pass-through to imageZoomPan in both directions. This control keeps no count of its own.
        /// </summary>
        public int NewImageCount {
            get {
                return imageZoomPan.NewImageCount;
            }
            set {
                imageZoomPan.NewImageCount = value;
            }
        }

        /// <summary>
        /// Returns whatever imageZoomPan produces for the current frame as a single-channel 8-bit
        /// Emgu image.
        /// </summary>
        public Emgu.CV.Image<Gray,byte> GetCurrentFrameImage() {
            return imageZoomPan.GetCurrentFrameImage();
        }

        /// <summary>
        /// Same as GetCurrentFrameImage, but asks imageZoomPan for the three-channel Bgr form.
        /// </summary>
        public Emgu.CV.Image<Bgr, byte> GetCurrentFrameImageColor() {
            return imageZoomPan.GetCurrentFrameImageColor();
        }

        /// <summary>
        /// Calls straight through to _annotationContainer. The toolbar and panel layout are not
        /// touched.
        /// </summary>
        public void ClearAnnotations() {
            _annotationContainer.ClearAnnotations();
        }

        /// <summary>
        /// Zooming or panning changes VisibleImageRectangle. The toolbar X position and the
        /// playback panel width both depend on it, so the whole stack is laid out again.
        /// </summary>
        private void ImageZoomPan_VisibleImageRectangleChanged(object sender) {
            AdjustPanels();
        }

        /// <summary>
        /// Runs the full layout once the control is loaded, when its final size is known.
        /// </summary>
        private void ImageControl_Load(object sender, EventArgs e) {
            RefreshLayout();
        }

        /// <summary>
        /// The order matters. The toolbar must be built first because AdjustPanels reads
        /// panelImageControls.Height and its child count to reserve space. The button states are
        /// set last, after the buttons are in place.
        /// </summary>
        public void RefreshLayout() {
            LayoutImageControlPanel();
            AdjustPanels();
            SetGridButtonState();
            SetSaturationButtonState();
        }

        /// <summary>
        /// Read only by PositionControlsPanel. Setting it does not relayout by itself, so the
        /// change shows at the next AdjustPanels, for example through RefreshLayout.
        /// </summary>
        public bool CenterImageControls {
            get { return _centerImageControls; }
            set { _centerImageControls = value; }
        }

        /// <summary>
        /// Read by AdjustPanels to decide whether the toolbar is shown and given space. Like
        /// CenterImageControls, setting it does not trigger a layout.
        /// </summary>
        public bool ShowImageControls {
            get { return _showImageControls; }
            set { _showImageControls = value; }
        }

        /// <summary>
        /// Bounds of the toolbar panel in this control's coordinates, as left by the most recent
        /// layout.
        /// </summary>
        public Rectangle ToolbarBounds {
            get { return panelImageControls.Bounds; }
        }

        /// <summary>
        /// Stacks toolbar, image, playback and feedback panels top to bottom with 5-pixel gaps and
        /// centers the stack. For example, with Height 600, a 30-high toolbar, a 40-high playback
        /// panel and a 20-high feedback panel, the image gets 600-35-45-25 = 495. If imageZoomPan
        /// keeps that height, the stack needs 105+495 = 600 and starts at curY 0.
        /// </summary>
        private void AdjustPanels() {
            if ((this.Width < 5) || (this.Height < 5) || imageZoomPan == null) return;   // Mono resizes during InitializeComponent, before imageZoomPan exists

            // Paired with the ResumeLayout near the end, so the many Size and Location changes
            // below do not each cause a layout pass.
            this.SuspendLayout();

            int neededPanelHeight = 0;
            int maxImageControlPanelWidth = this.Width;
            int maxImageControlPanelHeight = this.Height;
            // The toolbar takes space only when it is enabled and actually holds controls. An
            // enabled but empty toolbar is hidden and reserves nothing.
            if (_showImageControls && panelImageControls.Controls.Count > 0) {
                maxImageControlPanelHeight -= panelImageControls.Height + 5;
                neededPanelHeight += panelImageControls.Height + 5;
                panelImageControls.Visible = true;
            } else {
                panelImageControls.Visible = false;
            }

            // The playback and feedback panels may not exist. Each one that does exist reserves
            // its height plus a 5-pixel gap.
            if (panelRecordPlayback != null) {
                maxImageControlPanelHeight -= panelRecordPlayback.Height + 5;
                neededPanelHeight += panelRecordPlayback.Height + 5;
            }

            if (panelFeedback != null) {
                maxImageControlPanelHeight -= panelFeedback.Height + 5;
                neededPanelHeight += panelFeedback.Height + 5;
            }
            
            // The image surface gets the full width and all leftover height. neededPanelHeight
            // then reads imageZoomPan.Height back instead of the value asked for, so the stack is
            // centered on whatever height the surface actually took.
            imageZoomPan.LimitSize = new Size(maxImageControlPanelWidth, maxImageControlPanelHeight);
            imageZoomPan.Size = new Size(maxImageControlPanelWidth, maxImageControlPanelHeight);
            
            neededPanelHeight += imageZoomPan.Height;

            // Starts at half the unused vertical space so the stack is centered. If the reserved
            // heights exceed this.Height, this goes negative and the stack overflows equally at
            // top and bottom.
            int curY = (this.Height - neededPanelHeight) / 2;
            if (_showImageControls && panelImageControls.Controls.Count > 0) {
                // AdjustImageControlPanel runs only after LayoutImageControlPanel has completed
                // once. PositionControlsPanel then sets only the toolbar's X, keeping its current
                // Y.
                if (_imageControlsInitialized ) AdjustImageControlPanel();
                PositionControlsPanel();
                curY += panelImageControls.Height + 5;
            }

            // The image is centered horizontally at the current curY, and its top-left is kept in
            // _imgScrnTopLeft as the image surface's position within this control.
            imageZoomPan.Location = new System.Drawing.Point(this.Width / 2 - imageZoomPan.Width / 2, curY);
            _imgScrnTopLeft = imageZoomPan.Location;
            curY += imageZoomPan.Height + 5;

            if (panelRecordPlayback != null) {
                // The playback bar follows the visible image's width but never drops below its
                // MinimumSize. For example, with a minimum of 300, a visible width of 800 gives
                // 800, and a width of 200 or an empty rectangle gives 300.
                int wid = imageZoomPan.VisibleImageRectangle.IsEmpty || imageZoomPan.VisibleImageRectangle.Width <= panelRecordPlayback.MinimumSize.Width ? panelRecordPlayback.MinimumSize.Width : imageZoomPan.VisibleImageRectangle.Width;
                panelRecordPlayback.Size = new System.Drawing.Size(wid, panelRecordPlayback.Height);
                panelRecordPlayback.Location = new System.Drawing.Point(this.Width / 2 - panelRecordPlayback.Width / 2, curY);
                curY += panelRecordPlayback.Height + 5;
            }

            if (panelFeedback != null) {
                // The feedback panel is centered but keeps its own width. The record-active
                // indicator, if present, sits 4 pixels to its right and 3 pixels below its top.
                panelFeedback.Location = new System.Drawing.Point(this.Width / 2 - panelFeedback.Width / 2, curY);
                curY += panelFeedback.Height + 5;
                if (panelRecActive != null) {
                    panelRecActive.Location = new System.Drawing.Point(panelFeedback.Right + 4, panelFeedback.Top + 3);
                }
            }
            // Brought to front in this order, so feedback ends up topmost, then playback, then the
            // toolbar, all above the image surface when they overlap it.
            if (_showImageControls && panelImageControls.Controls.Count > 0)
                panelImageControls.BringToFront();
            if (panelRecordPlayback != null)
                panelRecordPlayback.BringToFront();
            if (panelFeedback != null)
                panelFeedback.BringToFront();
            
            // Layout resumes before the invalidations so the repaint sees the final positions.
            // Each visible panel is invalidated separately, since the parent's Invalidate alone
            // does not repaint children.
            this.ResumeLayout();
            this.Invalidate();
            if (_showImageControls && panelImageControls.Controls.Count > 0)
                panelImageControls.Invalidate();
            if (panelRecordPlayback != null)
                panelRecordPlayback.Invalidate();
            if (panelFeedback != null)
                panelFeedback.Invalidate();
        }

        /// <summary>
        /// With a non-empty visible image and centering turned off, the toolbar is left-aligned
        /// with the image when it is narrower than the image. In every other case it is centered in
        /// the control. For example, a 300-wide toolbar over a 500-wide image starting at X 70 goes
        /// to X 70, and a 600-wide toolbar is centered.
        /// </summary>
        private void PositionControlsPanel() {
            if (!imageZoomPan.VisibleImageRectangle.IsEmpty && !_centerImageControls) {
                if (panelImageControls.Width < imageZoomPan.VisibleImageRectangle.Width) {
                    panelImageControls.Location = new System.Drawing.Point(imageZoomPan.VisibleImageRectangle.Left, panelImageControls.Location.Y);
                }else
                    panelImageControls.Location = new System.Drawing.Point(this.Width / 2 - panelImageControls.Width / 2, panelImageControls.Location.Y);
            } else
                panelImageControls.Location = new System.Drawing.Point(this.Width / 2 - panelImageControls.Width / 2, panelImageControls.Location.Y);
        }

        /// <summary>
        /// Space is traced and marked handled. base.OnKeyDown still runs, so KeyDown subscribers
        /// receive the event with Handled already true.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.KeyCode == Keys.Space) {
                System.Diagnostics.Trace.WriteLine("Space");
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Builds the toolbar as one row. Each included button is placed at curX, added to the
        /// panel, and curX moves on by its width plus narrowSep, while maxH tracks the tallest
        /// item. A separator is added between groups only when something precedes it (gotSome),
        /// padded by wideSep on each side. Only the return-to-live, trans-MA and related separators
        /// are removed when their flags are off. Other controls added on an earlier pass stay in
        /// the panel.
        /// </summary>
        private void LayoutImageControlPanel() {
            // Does nothing until the buttons exist. _imageControlsInitialized then stays false, so
            // AdjustPanels skips AdjustImageControlPanel.
            if (!_imageControlsCreated) return;

            panelImageControls.SuspendLayout();

            int curX = 1;
            int curY = 1;
            // The starting height comes from the zoom-in button plus 1, even when the zoom buttons
            // are not shown.
            int maxH = buttonZoomIn.Height + 1;
            bool gotSome = false;

            int narrowSep;
            int wideSep;

            // Touch mode widens the gap between buttons from 2 to 8, while separator padding stays
            // at 2. For example, a 24-wide button advances curX by 32 in touch mode and by 26
            // otherwise.
            if (_touchUIMode) {
                narrowSep = 8;
                wideSep = 2;
            } else {
                narrowSep = 2;
                wideSep = 2;
            }

            // The app ID is compared case-insensitively. For MissionExplorer the maximize button
            // leads the row followed by separator12, and for other apps it goes at the very end
            // instead. The inner gotSome test always passes here because gotSome was set just
            // above.
            if (_appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase) && _allowMaximizeCamera) {
                gotSome = true;
                buttonMaximizeCamera.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonMaximizeCamera);
                curX += buttonMaximizeCamera.Width + narrowSep;
                if (buttonMaximizeCamera.Height > maxH) maxH = buttonMaximizeCamera.Height;

                if (gotSome) {
                    curX += wideSep;
                    separator12.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator12);
                    curX += separator12.Width + wideSep;
                    if (separator12.Height > maxH) maxH = separator12.Height;
                }
            }

            // The zoom/pan group puts zoom in, zoom out and reset first, then separator1 (always,
            // with no gotSome check), then the optional pan-mode button and the four pan buttons.
            if (imageZoomPan.AllowZoomPan) {
                gotSome = true;

                //ZoomIn
                buttonZoomIn.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonZoomIn);
                curX += buttonZoomIn.Width + narrowSep;
                if (buttonZoomIn.Height > maxH) maxH = buttonZoomIn.Height;

                //ZoomOut
                buttonZoomOut.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonZoomOut);
                curX += buttonZoomOut.Width + narrowSep;
                if (buttonZoomOut.Height > maxH) maxH = buttonZoomOut.Height;

                //Reset
                buttonZoomReset.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonZoomReset);
                curX += buttonZoomReset.Width + narrowSep;
                if (buttonZoomReset.Height > maxH) maxH = buttonZoomReset.Height;

                // Separator
                curX += wideSep;
                separator1.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.separator1);
                curX += separator1.Width + wideSep;
                if (separator1.Height > maxH) maxH = separator1.Height;

                if (_panModeButtonShown) {
                    buttonPanMode.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonPanMode);
                    curX += buttonPanMode.Width + narrowSep;
                    if (buttonPanMode.Height > maxH) maxH = buttonPanMode.Height;
                }

                buttonPanLeft.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonPanLeft);
                curX += buttonPanLeft.Width + narrowSep;
                if (buttonPanLeft.Height > maxH) maxH = buttonPanLeft.Height;

                buttonPanRight.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonPanRight);
                curX += buttonPanRight.Width + narrowSep;
                if (buttonPanRight.Height > maxH) maxH = buttonPanRight.Height;

                buttonPanUp.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonPanUp);
                curX += buttonPanUp.Width + narrowSep;
                if (buttonPanUp.Height > maxH) maxH = buttonPanUp.Height;

                buttonPanDown.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonPanDown);
                curX += buttonPanDown.Width + narrowSep;
                if (buttonPanDown.Height > maxH) maxH = buttonPanDown.Height;

            }

            // The low-light group is preceded by separator1A when something came before it.
            if (_allowLowLight) {
                if (gotSome) {
                    curX += wideSep;
                    separator1A.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator1A);
                    curX += separator1A.Width + wideSep;
                    if (separator1A.Height > maxH) maxH = separator1A.Height;
                }
                gotSome = true;
                // Both low-light buttons share one position and overlap. Only buttonLowLight's
                // width advances curX, and EnableLowLightButtons runs after both are placed.
                buttonLowLight.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonLowLight);
                buttonLowLightDisabled.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonLowLightDisabled);
                EnableLowLightButtons();
                curX += buttonLowLight.Width + narrowSep;
                if (buttonLowLight.Height > maxH) maxH = buttonLowLight.Height;

                // The slider is added to this control itself, not to the toolbar, so it is not
                // part of the row width.
                this.Controls.Add(this.sliderLowLight);
            }

            // The distances button gets its own leading separator.
            if (imageZoomPan.AllowDistances) {
                if (gotSome) {
                    curX += wideSep;
                    separator1B.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator1B);
                    curX += separator1B.Width + wideSep;
                    if (separator1B.Height > maxH) maxH = separator1B.Height;
                }

                gotSome = true;
                buttonDistances.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonDistances);
                curX += buttonDistances.Width + narrowSep;
                if (buttonDistances.Height > maxH) maxH = buttonDistances.Height;

            }

            // The objects button has no separator before it, so it joins the distances group when
            // both are present.
            if (imageZoomPan.AllowObjects) {
                gotSome = true;
                buttonObjects.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonObjects);
                curX += buttonObjects.Width + narrowSep;
                if (buttonObjects.Height > maxH) maxH = buttonObjects.Height;
            }

            // separator2 opens the grid group when something precedes it.
            if (imageZoomPan.GridAllowed) {
                if (gotSome) {
                    curX += wideSep;
                    separator2.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator2);
                    curX += separator2.Width + wideSep;
                    if (separator2.Height > maxH) maxH = separator2.Height;
                }

                gotSome = true;
                buttonGrid.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonGrid);
                curX += buttonGrid.Width + narrowSep;
                if (buttonGrid.Height > maxH) maxH = buttonGrid.Height;
            }

            // Grid, saturation and align-overlay form one group. separator2 is added here only
            // when the grid button did not already add it.
            if (imageZoomPan.SaturationAllowed || _alignOvlyAllowed) {
                if (!imageZoomPan.GridAllowed) {
                    if (gotSome) {
                        curX += wideSep;
                        separator2.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.separator2);
                        curX += separator2.Width + wideSep;
                        if (separator2.Height > maxH) maxH = separator2.Height;
                    }
                }

                gotSome = true;
                if (imageZoomPan.SaturationAllowed) {
                    buttonSaturation.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonSaturation);
                    curX += buttonSaturation.Width + narrowSep;
                    if (buttonSaturation.Height > maxH) maxH = buttonSaturation.Height;
                }

                if (_alignOvlyAllowed) {
                    buttonAlignOvly.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonAlignOvly);
                    curX += buttonAlignOvly.Width + narrowSep;
                    if (buttonAlignOvly.Height > maxH) maxH = buttonAlignOvly.Height;
                }
            }

            // Annotations get their own group with separator3.
            if (_allowAnnotations) {
                if (gotSome) {
                    curX += wideSep;
                    separator3.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator3);
                    curX += separator3.Width + wideSep;
                    if (separator3.Height > maxH) maxH = separator3.Height;
                }

                gotSome = true;
                buttonAnnotations.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonAnnotations);
                curX += buttonAnnotations.Width + narrowSep;
                if (buttonAnnotations.Height > maxH) maxH = buttonAnnotations.Height;
            }


            // separator4 appears only when ROI or motion-vector options are present. Plots or
            // measurement locations alone follow the previous group with no separator4.
            if ((_allowPlots) || _allowMeasLocs || (_allowMotVectOpts && _motionVectorsPossible) || (_allowROIMode || _acqRoisEnabled)) {
                if (gotSome) {
                    if ((_allowROIMode || _acqRoisEnabled) || (_allowMotVectOpts && _motionVectorsPossible)) {
                        curX += wideSep;
                        separator4.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.separator4);
                        curX += separator4.Width + wideSep;
                        if (separator4.Height > maxH) maxH = separator4.Height;
                    }
                }

                if ((_allowROIMode || _acqRoisEnabled)) {
                    // _acqRoiStyle picks buttonAcqROI. Otherwise buttonROIMode is shown unless
                    // _hideRoiMode is set, in which case neither ROI button is added and gotSome
                    // is not set by this step.
                    if (_acqRoiStyle) {
                        buttonAcqROI.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonAcqROI);
                        curX += buttonAcqROI.Width + narrowSep;
                        if (buttonAcqROI.Height > maxH) maxH = buttonAcqROI.Height;


                        gotSome = true;
                    } else if (!_hideRoiMode) {
                        buttonROIMode.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonROIMode);
                        curX += buttonROIMode.Width + narrowSep;
                        if (buttonROIMode.Height > maxH) maxH = buttonROIMode.Height;

                        gotSome = true;
                    }
                }

                // buttonMeasLocs advances curX but is not counted in maxH.
                if (_allowMeasLocs) {
                    buttonMeasLocs.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonMeasLocs);
                    curX += buttonMeasLocs.Width + narrowSep;
                    gotSome = true;
                }

                if (_allowMotVectOpts && _motionVectorsPossible) {
                    // The motion-vector button shows when measurement locations are not allowed,
                    // or when they are allowed and active. Otherwise it is hidden with Visible,
                    // not removed from the panel.
                    if (!_allowMeasLocs || (_allowMeasLocs && _measLocsActive)) {
                        buttonMotVectOpt.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonMotVectOpt);
                        curX += buttonMotVectOpt.Width + narrowSep;
                        if (buttonMotVectOpt.Height > maxH) maxH = buttonMotVectOpt.Height;
                        buttonMotVectOpt.Visible = true;
                        gotSome = true;
                    } else {
                        buttonMotVectOpt.Visible = false;
                    }
                }

                // separator5 comes before the plot buttons only when anything was placed earlier
                // in the row.
                if (gotSome && _allowPlots) {
                    curX += wideSep;
                    separator5.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator5);
                    curX += separator5.Width + wideSep;
                    if (separator5.Height > maxH) maxH = separator5.Height;
                }

                if (_allowPlots) {

                    buttonWaveform.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonWaveform);
                    curX += buttonWaveform.Width + narrowSep;
                    if (buttonWaveform.Height > maxH) maxH = buttonWaveform.Height;

                    if (_allowSpectrumPlots) {
                        buttonSpectrum.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonSpectrum);
                        curX += buttonSpectrum.Width + narrowSep;
                        if (buttonSpectrum.Height > maxH) maxH = buttonSpectrum.Height;
                    }

                    if (_allowOrbitPlots) {
                        buttonOrbit.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonOrbit);
                        curX += buttonOrbit.Width + narrowSep;
                        if (buttonOrbit.Height > maxH) maxH = buttonOrbit.Height;
                    }

                    if (_allowTrendPlots) {
                        buttonTrend.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonTrend);
                        curX += buttonTrend.Width + narrowSep;
                        if (buttonTrend.Height > maxH) maxH = buttonTrend.Height;
                    }

                    // With trans plots allowed and trans ROIs present, both buttonTransPlot and
                    // buttonTransPath are added. Otherwise ForceTransPathVisible adds
                    // buttonTransPath alone, without counting it in maxH.
                    if (_allowTransPlots && _transROIsPresent) {
                        buttonTransPlot.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonTransPlot);
                        curX += buttonTransPlot.Width + narrowSep;
                        if (buttonTransPlot.Height > maxH) maxH = buttonTransPlot.Height;

                        buttonTransPath.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonTransPath);
                        curX += buttonTransPath.Width + narrowSep;
                        if (buttonTransPath.Height > maxH) maxH = buttonTransPath.Height;
                    } else if (ForceTransPathVisible) {
                        buttonTransPath.Location = new System.Drawing.Point(curX, curY);
                        this.panelImageControls.Controls.Add(this.buttonTransPath);
                        curX += buttonTransPath.Width + narrowSep;

                    }

                    gotSome = true;
                }
            }

            // One separator6 opens the whole map and overlay group, whichever of its flags are
            // set.
            if (_allowAmplifyRegion
                || _allowThresholdMapping
                || _allowMotionMap
                || _allowMotionMap_Uncal
                || _allowPhaseMap
                || _allowAlarmOverlay) {
                if (gotSome) {
                    curX += wideSep;
                    separator6.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator6);
                    curX += separator6.Width + wideSep;
                    if (separator6.Height > maxH) maxH = separator6.Height;
                }
            }

            if (_allowAmplifyRegion) {
                gotSome = true;
                buttonAmplificationRegion.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonAmplificationRegion);
                curX += buttonAmplificationRegion.Width + narrowSep;
                if (buttonAmplificationRegion.Height > maxH) maxH = buttonAmplificationRegion.Height;
            }
            // separator7 is hidden on every pass and is never added to the panel here.
            separator7.Visible = false;
            if (_allowThresholdMapping) {
                gotSome = true;
                buttonAdjustThresholdMapping.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonAdjustThresholdMapping);
                curX += buttonAdjustThresholdMapping.Width + narrowSep;
                if (buttonAdjustThresholdMapping.Height > maxH) maxH = buttonAdjustThresholdMapping.Height;
            }

            if (_allowMotionMap_Uncal) {
                gotSome = true;
                buttonMotionMap_Uncal.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonMotionMap_Uncal);
                curX += buttonMotionMap_Uncal.Width + narrowSep;
                if (buttonMotionMap_Uncal.Height > maxH) maxH = buttonMotionMap_Uncal.Height;
            }

            if (_allowPhaseMap) {
                gotSome = true;
                buttonPhaseMap.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonPhaseMap);
                curX += buttonPhaseMap.Width + narrowSep;
                if (buttonPhaseMap.Height > maxH) maxH = buttonPhaseMap.Height;
            }

            if (_allowMotionMap) {
                gotSome = true;
                buttonMotionMap.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonMotionMap);
                curX += buttonMotionMap.Width + narrowSep;
                if (buttonMotionMap.Height > maxH) maxH = buttonMotionMap.Height;
            }

            // The alarm overlay button needs both its own flag and _allowAI.
            if (_allowAlarmOverlay && _allowAI ) {
                gotSome = true;
                buttonAlarmOverlay.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonAlarmOverlay);
                curX += buttonAlarmOverlay.Width + narrowSep;
                if (buttonAlarmOverlay.Height > maxH) maxH = buttonAlarmOverlay.Height;
            }

            // Save-image and quick-gif share one group behind separator8.
            if (_allowSaveImage || _allowQuickGif ) {
                if (gotSome) {
                    curX += wideSep;
                    separator8.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator8);
                    curX += separator8.Width + wideSep;
                    if (separator8.Height > maxH) maxH = separator8.Height;
                }

                gotSome = true;

                if (_allowSaveImage) {
                    buttonSaveImage.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonSaveImage);
                    curX += buttonSaveImage.Width + narrowSep;
                    if (buttonSaveImage.Height > maxH) maxH = buttonSaveImage.Height;
                }
                if (_allowQuickGif) {
                    buttonQuickGif.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonQuickGif);
                    curX += buttonQuickGif.Width + narrowSep;
                    if (buttonQuickGif.Height > maxH) maxH = buttonQuickGif.Height;
                }

            }

            // Edit-recording and filter share separator9. The filter flag adds both buttonFilter
            // and buttonFilterWizard.
            if( _allowEditRecording || _allowFilter) {
                if (gotSome) {
                    curX += wideSep;
                    separator9.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator9);
                    curX += separator9.Width + wideSep;
                    if (separator9.Height > maxH) maxH = separator9.Height;
                }

                if (_allowEditRecording) {
                    gotSome = true;
                    buttonEditRecording.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonEditRecording);
                    curX += buttonEditRecording.Width + narrowSep;
                    if (buttonEditRecording.Height > maxH) maxH = buttonEditRecording.Height;
                }
                if (_allowFilter) {
                    gotSome = true;
                    buttonFilter.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonFilter);
                    curX += buttonFilter.Width + narrowSep;
                    if (buttonFilter.Height > maxH) maxH = buttonFilter.Height;

                    buttonFilterWizard.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonFilterWizard);
                    curX += buttonFilterWizard.Width + narrowSep;
                    if (buttonFilterWizard.Height > maxH) maxH = buttonFilterWizard.Height;
                }

            }

            // The inner _allowAcqAccel test repeats the outer one and is always true here.
            if (_allowAcqAccel) {
                if (gotSome) {
                    curX += wideSep;
                    separator9A.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator9A);
                    curX += separator9A.Width + wideSep;
                    if (separator9A.Height > maxH) maxH = separator9A.Height;
                }
                gotSome = true;
                if (_allowAcqAccel) {
                    buttonAcqAccel.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonAcqAccel);
                    curX += buttonAcqAccel.Width + narrowSep;
                    if (buttonAcqAccel.Height > maxH) maxH = buttonAcqAccel.Height;
                }
            }

            // Live MA and return-to-live share separator10. When both flags are off, separator10
            // and buttonReturnToLive are removed from the panel, but buttonLiveMA is not.
            if ( _allowLiveMA || _allowReturnToLive) {
                if (gotSome) {
                    curX += wideSep;
                    separator10.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator10);
                    curX += separator10.Width + wideSep;
                    if (separator10.Height > maxH) maxH = separator10.Height;
                }
                gotSome = true;
                if (_allowLiveMA) {
                    buttonLiveMA.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonLiveMA);
                    curX += buttonLiveMA.Width + narrowSep;
                    if (buttonLiveMA.Height > maxH) maxH = buttonLiveMA.Height;
                }

                if (_allowReturnToLive) {
                    buttonReturnToLive.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.buttonReturnToLive);
                    curX += buttonReturnToLive.Width + narrowSep;
                    if (buttonReturnToLive.Height > maxH) maxH = buttonReturnToLive.Height;
                }

            }
            else {
                this.panelImageControls.Controls.Remove(this.separator10);
                this.panelImageControls.Controls.Remove(this.buttonReturnToLive);
            }

            // buttonTransMA is added whenever trans amplification is allowed, and its Enabled
            // state follows _enableTransAmpl. When not allowed, it and separator11 are removed.
            if (_allowTransAmpl) {
                if (gotSome) {
                    curX += wideSep;
                    separator11.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator11);
                    curX += separator11.Width + wideSep;
                    if (separator11.Height > maxH) maxH = separator11.Height;
                }
                gotSome = true;
                buttonTransMA.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonTransMA);
                this.buttonTransMA.Enabled = _enableTransAmpl;
                curX += buttonTransMA.Width + narrowSep;
                if (buttonTransMA.Height > maxH) maxH = buttonTransMA.Height;

            }
            else {
                this.panelImageControls.Controls.Remove(this.separator11);
                this.panelImageControls.Controls.Remove(this.buttonTransMA);
            }

            // Every app other than MissionExplorer gets the maximize button last, behind
            // separator12.
            if ((!_appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase)) && _allowMaximizeCamera) {
                if (gotSome) {
                    curX += wideSep;
                    separator12.Location = new System.Drawing.Point(curX, curY);
                    this.panelImageControls.Controls.Add(this.separator12);
                    curX += separator12.Width + wideSep;
                    if (separator12.Height > maxH) maxH = separator12.Height;
                }

                gotSome = true;
                buttonMaximizeCamera.Location = new System.Drawing.Point(curX, curY);
                this.panelImageControls.Controls.Add(this.buttonMaximizeCamera);
                curX += buttonMaximizeCamera.Width + narrowSep;
                if (buttonMaximizeCamera.Height > maxH) maxH = buttonMaximizeCamera.Height;
            }


            // With no buttons at all, maxH falls to 1. maxH only decides whether sz differs from
            // the current panel size, because the branch below always replaces sz.Height.
            if (!gotSome) maxH = 1;

            // The width is curX, which includes the trailing narrowSep after the last item.
            Size sz = new Size(curX, maxH);
            if (sz != panelImageControls.Size) {
                // A row wider than the client area is clipped to the client width with AutoScroll
                // enabled. The height then becomes BASE_IMAGECONTROL_HEIGHT_TOUCH in non-touch
                // mode and 78 in touch mode. A row that fits uses the base height for its mode.
                if ( sz.Width > this.ClientSize.Width ) {
                    panelImageControls.AutoScroll = true;
                    sz.Width = this.ClientSize.Width;
                    if (!_touchUIMode) {
                        sz.Height = BASE_IMAGECONTROL_HEIGHT_TOUCH;
                    } else {
                        sz.Height = 78;
                    }
                } else if (!_touchUIMode) {
                    sz.Height = BASE_IMAGECONTROL_HEIGHT;
                } else {
                    sz.Height = BASE_IMAGECONTROL_HEIGHT_TOUCH;
                }

                // MinimumSize is cleared first because WinForms will not size a control below its
                // MinimumSize, so a smaller new row could not shrink the panel. The panel is then
                // pinned to its new size.
                panelImageControls.MinimumSize = Size.Empty;

                panelImageControls.Size = sz;
                panelImageControls.MinimumSize = panelImageControls.Size;

            }

            panelImageControls.ResumeLayout();

            // Set only after a full build, which lets AdjustPanels start calling
            // AdjustImageControlPanel.
            this._imageControlsInitialized = true;
            
        }
    }
}
