/*
 * Loads incoming frames into the control, builds the bitmap it paints, and converts between screen
 * and image pixel coordinates. SetImage stores a frame's bytes, data values and bitmap under
 * _rawImageLock, draws the sub-area mask and info rectangles straight into _rawImage, and then
 * calls RefreshImage. RefreshImage works on a copy of _rawImage: it draws at most one map overlay,
 * then region and segmented-object masks, crops to the sub-area, rotates, recomputes zoom and
 * screen rectangles, and keeps only the visible _srcRect part as _image. GetAnnotatedImage renders
 * _image again with overlays and annotations for export. Three locks guard shared state:
 * _rawImageLock for the raw frame, _subImageLock for the sub rectangle, and _imageLock for _image.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using QUAVIREX.Licensing;
using ImageAccess;
using QUAVIREX.AutoAssetAlarm;
using LorraRex;
using static QUAVIREX.Shared.Controls.DrawingTools;
using QUAVIREX.Segmentation;
using System.Diagnostics.Eventing.Reader;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        #region Image Loading/Display Functions

        /// <summary>
        /// Replaces the current frame. The old display bytes and 12-bit values go back to
        /// BufferPool, and the container's arrays then belong to this control until the next frame.
        /// If bitmap conversion or masking throws, the method returns without refreshing, with some
        /// fields already updated.
        /// </summary>
        protected void SetImage(ImageContainer imgCont)
        {
            // This flag is set inside the lock but used after it, so DoResize on the parent runs
            // with no lock held.
            bool parentResizeRequired = false;

            lock (_rawImageLock)
            {
                // A new width, height or rotate/flip type means queued images no longer match; for
                // example, going from 640x480 to 1280x960. _ignoreImageTicks is raised only while
                // the queue is cleared.
                if ((_rawImageWidth != imgCont.width) || (_rawImageHeight != imgCont.height) ||
                    (_rotateMode != imgCont.rotateFlipType))
                {
                    _ignoreImageTicks = true;
                    ClearImageQueue();
                    _ignoreImageTicks = false;
                    parentResizeRequired = true;
                }

                if ((_rawDisplayBytes != null) || (_raw12BitValues != null))
                {
                    if (_rawDisplayBytes != null)
                        BufferPool.Instance.ReleaseBuffer(_rawDisplayBytes);
                    if (_raw12BitValues != null)
                        BufferPool.Instance.ReleaseBuffer(_raw12BitValues);
                }
                _rawDisplayBytes = imgCont.displayBytes;
                _rawImageWidth = imgCont.width;
                _rawImageHeight = imgCont.height;
                _raw12BitValues = imgCont.dataValues;
                // 12-bit data saturates at 4095, and any other dataBits value gives 4080.
                _rawDataSatValue = imgCont.dataBits == 12 ? 4095F : 4080F;

                _originalSize = new Size(imgCont.width, imgCont.height);

                if (imgCont.bmp != null)
                {
                    // Graphics.FromImage cannot draw on indexed pixel formats. Other formats are
                    // therefore redrawn into a new 32bppArgb bitmap so the masking and rectangles
                    // below can draw on it.
                    if (imgCont.bmp.PixelFormat != PixelFormat.Format32bppArgb)
                    {
                        try
                        {
                            _rawImage = new Bitmap(imgCont.bmp.Width, imgCont.bmp.Height, PixelFormat.Format32bppArgb);
                            using (Graphics g = Graphics.FromImage(_rawImage))
                            {
                                g.DrawImage(imgCont.bmp, new Point(0, 0));
                            }
                        }
                        catch (Exception e)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // A 32bppArgb bitmap is not copied; _rawImage refers to the same object as
                        // imgCont.bmp.
                        _rawImage = imgCont.bmp;
                    }
                }
                else
                {
                    // With no bitmap supplied, one is built from the display bytes at the frame's
                    // width and height.
                    _rawImage = ImageFileAccess.BuildBitmap(_rawImageWidth, _rawImageHeight, _rawDisplayBytes);
                }

                lock (_subImageLock)
                {
                    try
                    {
                        // The mask is painted into _rawImage itself, so RawImage returns the
                        // masked frame. Changing the sub or fade settings alters the mask only
                        // from the next SetImage.
                        if (!_subImageRect.IsEmpty)
                        {
                            // An 8bpp indexed image is redrawn into a 32bppArgb bitmap first,
                            // because Graphics.FromImage fails on indexed formats.
                            if (_rawImage.PixelFormat == PixelFormat.Format8bppIndexed)
                            {
                                // Convert Image to a PixelFormat.Format32bppArgb Bitmap
                                Bitmap rawFormat32bppArgb = new Bitmap(_rawImage.Width, _rawImage.Height); //Pixelformat is default which is Format32bppArgb
                                using (Graphics g = Graphics.FromImage(rawFormat32bppArgb))
                                {
                                    g.DrawImage(_rawImage, new Point(0, 0));
                                }
                                
                                _rawImage = rawFormat32bppArgb;
                            }

                            using (Graphics g = Graphics.FromImage(_rawImage))
                            {
                                // With fading on, the outside area is tinted with BackColor at
                                // alpha 127 and stays partly visible; otherwise opaque BackColor
                                // hides it.
                                Brush brush = new SolidBrush(_subFadeBeyond ? Color.FromArgb(127, BackColor) : BackColor);
                                // When a fade rectangle is set, it replaces the sub rectangle as
                                // the area left unmasked.
                                Rectangle fill = _subFadeRect.IsEmpty ? _subImageRect : _subFadeRect;
                                // Four bands surround fill. For a 100x80 image with fill
                                // (20,10,50,40) they are: top (0,0,100,10), left (0,10,20,40),
                                // right (70,10,30,40) and bottom (0,50,100,30).
                                Rectangle rect = new Rectangle(0, 0, _rawImage.Width, fill.Top);
                                g.FillRectangle(brush, rect);
                                rect = new Rectangle(0, fill.Top, fill.Left, fill.Height);
                                g.FillRectangle(brush, rect);
                                rect = new Rectangle(fill.Right, fill.Top, _rawImage.Width - fill.Right, fill.Height);
                                g.FillRectangle(brush, rect);
                                rect = new Rectangle(0, fill.Bottom, _rawImage.Width, _rawImage.Height - fill.Bottom);
                                g.FillRectangle(brush, rect);
                                brush.Dispose();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        return;
                    }
                }

                if (_listInfoRects.Count > 0)
                {
                    // This is the same indexed-format conversion, needed because the info
                    // rectangles may be drawn when no sub-area is set.
                    if (_rawImage.PixelFormat == PixelFormat.Format8bppIndexed)
                    {
                        // Convert Image to a PixelFormat.Format32bppArgb Bitmap
                        Bitmap rawFormat32bppArgb = new Bitmap(_rawImage.Width, _rawImage.Height); //Pixelformat is default which is Format32bppArgb
                        using (Graphics g = Graphics.FromImage(rawFormat32bppArgb))
                        {
                            g.DrawImage(_rawImage, new Point(0, 0));
                        }

                        _rawImage = rawFormat32bppArgb;
                    }

                    using (Graphics g = Graphics.FromImage(_rawImage))
                    {
                        Pen pen = new Pen(Color.Black, 4f);
                        foreach (ImageInfoRect info in _listInfoRects)
                        {
                            pen.Color = info.LineColor;
                            // A zero width or height means the full frame size, and each rectangle
                            // is centred. On a 640x480 frame, a 200x100 rectangle lands at
                            // (220,190) with a 4-pixel pen.
                            int width = info.Width == 0 ? _rawImageWidth : info.Width;
                            int height = info.Height == 0 ? _rawImageHeight : info.Height;
                            int x = (_rawImageWidth - width) / 2;
                            int y = (_rawImageHeight - height) / 2;
                            Rectangle rect = new Rectangle(x, y, width, height);
                            g.DrawRectangle(pen, rect);
                        }
                    }
                }

                // The rotate mode is stored only after the comparison at the top, so that check
                // sees the previous mode.
                _rotateMode = imgCont.rotateFlipType;

                // RefreshImage blanks the display while this flag is false.
                _rawImageValid = true;

                _currImageIndex = imgCont.idx;
                _currImageDate = imgCont.when;
                if (_rawImage != null)
                {
                    // Counts frames that produced a bitmap, capped at 100.
                    if (_newImageCount < 100)
                        _newImageCount++;
                }

            }

            // RefreshImage takes _rawImageLock and the other locks itself, so it runs after this
            // method's lock is released.
            RefreshImage();
            if (parentResizeRequired)
            {
                _parentImageControl.DoResize();
            }

            try
            {
                // Invoke needs a window handle, so the call is made only once one exists. Update
                // then paints the invalidated area at once on the UI thread. Any exception from
                // the call is swallowed.
                if (IsHandleCreated)
                {
                    Invoke(new Action(() => this.Update()));
                }
            }
            catch { }
        }

        public Rectangle SubImageDisplay
        {
            get { lock (_subImageLock) { return _subImageRect; } }
            // The setter refreshes the display, so cropping to the new rectangle applies at once.
            // Masking outside it waits for the next SetImage.
            set { lock (_subImageLock) { _subImageRect = value; } RefreshImage(); }
        }

        /// <summary>
        /// Changing this setting does not refresh the display. It is read only when SetImage masks
        /// the next frame.
        /// </summary>
        public bool FadeBeyondSub
        {
            get { return _subFadeBeyond; }
            set { _subFadeBeyond = value; }
        }

        public Rectangle FadeBeyondRect
        {
            get { return _subFadeRect; }
            set { _subFadeRect = value; }
        }

        /// <summary>
        /// Rectangles are drawn into frames from the next SetImage onward. A zero width or height
        /// stands for the full frame size.
        /// </summary>
        public void AddImageInfoRect(Color col, int width, int height)
        {
            _listInfoRects.Add(new ImageInfoRect(col, width, height));
        }

        public void ClearImageInfoRects()
        {
            _listInfoRects.Clear();
        }

        public Bitmap RawImage
        {
            // Returns the control's own bitmap, not a copy. SetImage and ClearImage may replace
            // that reference later.
            get { lock (_rawImageLock) { return _rawImage; } }
        }

        public Bitmap DisplayedImage
        {
            // This is only the visible crop of the rotated image, sized to _srcRect, and not the
            // whole frame.
            get { return _image; }
        }

        /// <summary>
        /// Renders onto a bitmap that reaches the right and bottom edges of _dstRect, so everything
        /// lands at client coordinates, then copies out just the _dstRect area. For example,
        /// _dstRect (10,20,300,200) gives a 310x220 canvas and a 300x200 result. With no roiList,
        /// the live overlays are reproduced; with a roiList, only those ROIs are drawn.
        /// </summary>
        public Bitmap GetAnnotatedImage(List<Roi> roiList = null)
        {
            Bitmap image = null;

            // 1. Capture current display image
            Bitmap resultImage = new Bitmap(_dstRect.X + _dstRect.Width, _dstRect.Y + _dstRect.Height, PixelFormat.Format32bppArgb);
            if (resultImage != null)
            {
                using (Graphics graph = Graphics.FromImage(resultImage))
                {
                    lock (_imageLock)
                    {
                        if (_image != null)
                        {
                            // The image is drawn at 1 minus the overlay opacity and the overlay on
                            // top at that opacity; for example, 0.3 gives an image at 0.7. The
                            // overlay layer itself is added only in the null-roiList branch.
                            if (ShowAlignmentOverlay)
                                graph.DrawImage(DrawingTools.SetImageOpacity(_image, 1f - _alignOvlyOpacity), _dstRect);
                            else
                                graph.DrawImage(_image, _dstRect);
                        }
                    }

                    if (roiList == null)
                    {
                        // If image rendering is not specified, then we're required to finish image reconstruction here
                        //  This allows for annotations, saturation mapping, and gridding
                        if (ShowAlignmentOverlay)
                            graph.DrawImage(DrawingTools.SetImageOpacity(_alignmentOverlay, _alignOvlyOpacity), _dstRect);

                        // Saturation and grid are left out while any edit mode is active, matching
                        // what is on screen during editing.
                        if (_saturationEnabled && !_annotationsEditActive && !_regionEditActive && !_distMarkersEditActive && !_segObjEditActive)
                        {
                            // Clipping to the visible image rectangle keeps overlays from spilling
                            // onto the background around the image.
                            graph.SetClip(_visScrnRect);
                            SaturationHelper.ApplySaturation(graph, _srcRect, _dstRect, _saturationOverlay);
                            graph.ResetClip();
                        }

                        if (GridEnabled && !_annotationsEditActive && !_regionEditActive && !_distMarkersEditActive && !_segObjEditActive)
                        {
                            // The grid needs both a non-empty screen size and an anchor; if either
                            // is missing, nothing is drawn.
                            if (!GridSizeScreen.IsEmpty)
                            {
                                if (GridAnchorScreen.HasValue)
                                {
                                    graph.SetClip(_visScrnRect);
                                    GridHelper.DrawGrid(graph,
                                        _gridColor,
                                        GridAnchorScreen.Value,
                                        GridSizeScreen,
                                        this.ClientRectangle.Width,
                                        this.ClientRectangle.Height);
                                    graph.ResetClip();
                                }
                            }
                        }

                        if (_regionEditActive)
                        {
                            graph.SetClip(_visScrnRect);
                            DrawRegionSegments(graph, _regionEditType);
                            graph.ResetClip();
                        }

                        if (_distMarkersEditActive)
                        {
                            graph.SetClip(_visScrnRect);
                            DrawDistances(graph, false);
                            graph.ResetClip();
                        }

                        // Annotations and ROIs are hidden during region, distance or
                        // segmented-object editing. In this branch, DrawRois receives a null list.
                        if ((_allowAnnotations || (_roiMode != enROIMode.None)) && (!_regionEditActive && !_distMarkersEditActive && !_segObjEditActive))
                        {
                            graph.SetClip(_visScrnRect);

                            if (_allowAnnotations)
                                DrawAnnotations(graph);

                            if (_roiMode != enROIMode.None)
                                DrawRois(graph, roiList);

                            graph.ResetClip();
                        }
                    }
                    else // if roi list is specified, flatten
                    {
                        // The flattened variant draws only the supplied ROIs, never the
                        // annotations, even when annotations are allowed.
                        if ((_allowAnnotations || (_roiMode != enROIMode.None)) && _regionEditActive == false && _distMarkersEditActive == false && _segObjEditActive == false)
                        {
                            graph.SetClip(_visScrnRect);

                            DrawRois(graph, roiList);

                            graph.ResetClip();
                        }
                    }
                }

                image = new Bitmap(_dstRect.Width, _dstRect.Height, PixelFormat.Format32bppArgb);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    // Draws the _dstRect part of the canvas at the origin, which removes the left
                    // and top offset.
                    graphics.DrawImage(resultImage,
                                       0f,
                                       0f,
                                       _dstRect,
                                       GraphicsUnit.Pixel);
                }
            }

            return image;
        }

        public ushort ImageWidth
        {
            get { lock (_rawImageLock) { return _rawImageWidth; } }
        }

        public ushort ImageHeight
        {
            get { lock (_rawImageLock) { return _rawImageHeight; } }
        }

        /// <summary>
        /// Clears the raw frame and the displayed bitmap. With _rawImageValid false, RefreshImage
        /// only repaints an empty control. The buffers are dropped here rather than returned to
        /// BufferPool.
        /// </summary>
        public void ClearImage()
        {
            lock (_rawImageLock)
            {
                _rawImage = null;
                _rawDisplayBytes = null;
                _raw12BitValues = null;
                _rawDataSatValue = 0;
                _rawImageValid = false;
            }
            lock (_imageLock)
            {
                if (_image != null)
                    _image.Dispose();
                _image = null;
            }

            RefreshImage();
        }

        public bool IsRawImageValid
        {
            get { return _rawImageValid; }
        }

        public RotateFlipType RotateMode
        {
            get { return _rotateMode; }
            // Refreshes only when the mode actually changes. The Hide* setters below refresh on
            // every assignment.
            set { if (_rotateMode != value) { _rotateMode = value; RefreshImage(); } }
        }

        public bool HideMotionMapOverlay
        {
            get { return _hideMotionMapOverlay; }
            set { _hideMotionMapOverlay = value; RefreshImage(); }
        }

        public bool HideMotionMapOverlay_Uncal
        {
            get { return _hideMotionMapOverlay_Uncal; }
            set { _hideMotionMapOverlay_Uncal = value; RefreshImage(); }
        }

        public bool HidePhaseMapOverlay
        {
            get { return _hidePhaseMapOverlay; }
            set { _hidePhaseMapOverlay = value; RefreshImage(); }
        }

        public bool HideAlarmOverlay
        {
            get { return _hideAlarmOverlay; }
            set { _hideAlarmOverlay = value; RefreshImage(); }
        }

        /// <summary>
        /// Rebuilds _image from _rawImage. Order matters: overlays are drawn in raw-frame
        /// coordinates, then the image is cropped to the sub-area and rotated, so everything turns
        /// together. Zoom and screen rectangles come from that result, and finally only _srcRect is
        /// kept. On any exception, the previous _image stays displayed.
        /// </summary>
        protected void RefreshImage()
        {
            // Without a valid frame, the displayed bitmap is disposed and the control is only
            // invalidated.
            if (!_rawImageValid)
            {
                try
                {
                    lock (_imageLock)
                    {
                        if (_image != null)
                            _image.Dispose();
                        _image = null;
                    }
                }
                catch(Exception e)
                {

                }
                Invalidate();
                return;
            }

            Bitmap imgData = null;
            Bitmap temp = null;
            try
            {
                lock (_rawImageLock)
                {
                    // Returning here leaves _image untouched and skips Invalidate.
                    if (_rawImage == null)
                        return;

                    // Works on a copy so overlays and cropping never alter _rawImage. The copy is
                    // always 32bppArgb (drawn into a new Bitmap: libgdiplus ignores Clone's format).
                    if (_rawImage.PixelFormat != PixelFormat.Format32bppArgb)
                        imgData = new Bitmap(_rawImage);
                    else
                    {
                        imgData = (Bitmap)_rawImage.Clone();
                    }

                    // Only the first active state in this else-if chain is drawn: motion map,
                    // uncalibrated motion, uncalibrated phase, alarm, then external map. Each
                    // overlay is read under its own lock.
                    if (_motionMapState)
                    {
                        lock (_motMapLock)
                        {
                            if (_motionMapOverlay != null && !_hideMotionMapOverlay)
                            {
                                using (Graphics g = Graphics.FromImage(imgData))
                                {
                                    // SourceOver blends the overlay, so its transparent pixels
                                    // leave the image visible. Overlays are stretched to the raw
                                    // frame size whatever their own size.
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_motionMapOverlay, new System.Drawing.Rectangle(0, 0, _rawImage.Width, _rawImage.Height));
                                }
                            }
                        }
                    }


                    else if (_motionMapState_Uncal)
                    {
                        lock (_motMapLock_Uncal)
                        {
                            if (_motionMapOverlay_Uncal != null && !_hideMotionMapOverlay_Uncal)
                            {
                                using (Graphics g = Graphics.FromImage(imgData))
                                {
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_motionMapOverlay_Uncal, new System.Drawing.Rectangle(0, 0, _rawImage.Width, _rawImage.Height));
                                }
                            }
                        }
                    }

                    else if (_phaseMapState_Uncal)
                    {
                        lock (_phsMapLock_Uncal)
                        {
                            // The uncalibrated phase map is hidden by HidePhaseMapOverlay; there
                            // is no separate _Uncal flag for it.
                            if (_phaseMapOverlay_Uncal != null && !_hidePhaseMapOverlay)
                            {
                                using (Graphics g = Graphics.FromImage(imgData))
                                {
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_phaseMapOverlay_Uncal, new System.Drawing.Rectangle(0, 0, _rawImage.Width, _rawImage.Height));
                                }
                            }
                        }
                    }

                    else if (_alarmOverlayState)
                    {
                        lock (_alarmOverlayLock)
                        {
                            if (_alarmOverlay != null && !_hideAlarmOverlay)
                            {
                                using (Graphics g = Graphics.FromImage(imgData))
                                {
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_alarmOverlay, new System.Drawing.Rectangle(0, 0, _rawImage.Width, _rawImage.Height));
                                }
                            }
                        }
                    }

                    else if (_extMapState)
                    {
                        lock (_extMapLock)
                        {
                            if (_externalMapOverlay != null)
                            {
                                using (Graphics g = Graphics.FromImage(imgData))
                                {
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_externalMapOverlay, new System.Drawing.Rectangle(0, 0, _rawImage.Width, _rawImage.Height));
                                }
                            }
                        }
                    }
                }

                if (_allowRegion || _allowObjects)
                {
                    using (Graphics g = Graphics.FromImage(imgData))
                    {
                        // The whole region is drawn only while region editing is active and no
                        // single segment is selected.
                        if (_allowRegion == true && _regionEditActive == true && _activeRegionSegment == null)
                        {
                            DrawRegion(g);
                        }
                    }
                }

                if (AllowSegmentedObjectRegion)
                {
                    try
                    {
                        // Builds a combined mask at raw frame size for the current region edit
                        // type. If this throws, the image is shown without the mask.
                        var regionMasks = SegmentedObjectManager.Instance.CreateJointMask(_regionEditType, _annotationContainer.GetDefaultRegionSense(_regionEditType), _rawImage.Width, _rawImage.Height);

                        if (regionMasks.Item2 != null)
                        {
                            using (Graphics g = Graphics.FromImage(imgData))
                            {
                                g.DrawImage(regionMasks.Item2, new System.Drawing.Rectangle(0, 0, _rawImage.Width, _rawImage.Height));
                            }
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
                if (AllowSegmentedObjects)
                {
                    using (Graphics graphics = Graphics.FromImage(imgData))
                    {
                        // Only objects with at least one prediction get a mask. Their bounding box
                        // and include/exclude points are drawn only when ShowBoundingBox is set.
                        foreach (var segObj in SegmentedObjectManager.Instance.SegmentedObjects)
                        {
                            if (segObj.Predictions.Count > 0)
                            {
                                SegmentedObjectManager.Instance.DrawMask(graphics, segObj, new System.Drawing.Rectangle(0, 0, _rawImage.Width, _rawImage.Height));

                                // and bounding box
                                if (segObj.ShowBoundingBox)
                                {
                                    System.Drawing.Pen bboxPen = new System.Drawing.Pen(segObj.ObjectColor);
                                    graphics.DrawRectangle(bboxPen, segObj.BoundingBox);

                                    bboxPen.Dispose();

                                    // Draw Points
                                    SegmentedObjectManager.Instance.DrawShapesOnBitmap(
                                        graphics,
                                        segObj.IncludePoints,
                                        segObj.ExcludePoints,
                                        5,
                                        segObj.ObjectColor,
                                        segObj.ObjectColor,
                                        2
                                    );
                                }

                            }
                        }
                    }
                }

                lock (_subImageLock)
                {
                    // The sub rectangle is in unrotated raw-frame pixels, because cropping happens
                    // before rotation. A (100,50,200,150) sub rectangle yields a 200x150 bitmap.
                    if (!_subImageRect.IsEmpty)
                    {
                        Bitmap subImg = new Bitmap(_subImageRect.Width, _subImageRect.Height, imgData.PixelFormat);
                        Rectangle subSrc = new Rectangle(0, 0, _subImageRect.Width, _subImageRect.Height);
                        using (Graphics g = Graphics.FromImage(subImg))
                        {
                            g.DrawImage(imgData, subSrc, _subImageRect, GraphicsUnit.Pixel);
                        }
                        imgData.Dispose();
                        imgData = subImg;
                    }
                }

                imgData.RotateFlip(_rotateMode);

                // Zoom is fitted to the cropped, rotated image. ComputeImageScreenRectangles then
                // sets _srcRect, the part of that image that is visible.
                ComputeBaseZoom(imgData);
                ComputeImageScreenRectangles(imgData);

                // Keeping only _srcRect means _image holds just the visible part. This is why
                // OnResize cannot use its size to fit the whole image.
                temp = new Bitmap(_srcRect.Width, _srcRect.Height, imgData.PixelFormat);
                RectangleF dstRect = new RectangleF(0f, 0f, _srcRect.Width, _srcRect.Height);
                using (Graphics g = Graphics.FromImage(temp))
                {
                    g.DrawImage(imgData, dstRect, _srcRect, GraphicsUnit.Pixel);
                }
                imgData.Dispose();
                imgData = null;
                lock (_imageLock)
                {
                    // The old bitmap is swapped out and disposed under _imageLock, so painting
                    // code holding that lock never sees a disposed _image.
                    if (_image != null)
                        _image.Dispose();
                    _image = temp;
                }

                // Annotations are repositioned after the screen rectangles change so they stay
                // aligned with the image.
                if (_annotationContainer != null)
                {
                    _annotationContainer.PositionAnnotations();
                }

                Invalidate();
            }
            catch (Exception e)
            {
                // Intermediate bitmaps are disposed on failure, and no exception leaves
                // RefreshImage.
                if (imgData != null)
                    imgData.Dispose();

                if (temp != null)
                {
                    temp.Dispose();
                }
            }
        }

        /// <summary>
        /// The base zoom fits the whole image into the control using the smaller axis ratio. For an
        /// 800x600 control and a 1600x900 image, the ratios are 0.5 and 0.667, so the base is 0.5.
        /// A zoom step of 2 then gives _zoom 1.0. The pan is adjusted for the zoom change only
        /// outside resizes and when _shifted is false.
        /// </summary>
        private void ComputeBaseZoom(Bitmap image, bool isResize = false)
        {
            if (image != null)
            {
                // On a resize, image is only the visible part, so the full displayed size is used.
                Size fitSize = isResize ? GetFullDisplaySize() : image.Size;
                // Falls back to the given bitmap when the full size has a zero dimension, for
                // example when no frame has been set, so there is no division by zero.
                if (fitSize.Width <= 0 || fitSize.Height <= 0)
                    fitSize = image.Size;
                float wRatio = (float)Width / (float)fitSize.Width;
                float hRatio = (float)Height / (float)fitSize.Height;
                _baseZoom = wRatio < hRatio ? wRatio : hRatio;

                float lastZoom = _zoom;
                _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;

                if (!_shifted && !isResize)
                {
                    AdjustPanForZoom(lastZoom);
                }
            }
            else
            {
                // With no image, both zoom values reset to 1.
                _baseZoom = 1.0F;
                _zoom = 1.0F;
            }
        }

        /// <summary>
        /// Size of the whole displayed image: the raw frame, or the sub-area when set, after
        /// rotation.
        /// </summary>
        private Size GetFullDisplaySize()
        {
            Size size;
            lock (_rawImageLock)
            {
                size = new Size(_rawImageWidth, _rawImageHeight);
            }
            lock (_subImageLock)
            {
                if (!_subImageRect.IsEmpty)
                    size = _subImageRect.Size;
            }
            // Odd RotateFlipType values turn the image by 90 or 270 degrees.
            if (((int)_rotateMode & 1) == 1)
                size = new Size(size.Height, size.Width);
            return size;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // The zoom is refitted to the new client size without adjusting the pan. _image is
            // passed under its lock, while ComputeBaseZoom uses the full display size instead of
            // _image's size.
            AdjustScalingFactor();

            lock (_imageLock)
            {
                ComputeBaseZoom(_image, true);
            }
            base.OnResize(e);
        }

        protected override void OnMove(EventArgs e)
        {
            AdjustScalingFactor();

            base.OnMove(e);
        }

        public Rectangle FullImageScreenRectangle
        {
            // Before any screen rectangle has been computed, the whole client area is returned.
            get { return _scrnRect.IsEmpty ? ClientRectangle : Rectangle.Round(_scrnRect); }
        }

        public Rectangle VisibleImageRectangle
        {
            get { return _visScrnRect.IsEmpty ? ClientRectangle : Rectangle.Round(_visScrnRect); }
        }

        /// <summary>
        /// Converts the visible screen rectangle to pixel coordinates of the unrotated frame or
        /// sub-area. Offsets from the centre of the full screen rectangle are divided by zoom,
        /// mapped back through the rotation, then shifted by half the source size. For example,
        /// with zoom 2, screen rect (0,0,800,600), visible rect (200,100,400,300) and a 400x300
        /// source, left=-100, top=-100, right=100 and bottom=50 give (100,50,200,150).
        /// </summary>
        public Rectangle VisibleImagePixelRectangle
        {
            get
            {
                int left = (int)Math.Round((_visScrnRect.Left - _scrnRect.Left - _scrnRect.Width / 2f) / _zoom);
                int top = (int)Math.Round((_visScrnRect.Top - _scrnRect.Top - _scrnRect.Height / 2f) / _zoom);
                int right = (int)Math.Round((_visScrnRect.Right - _scrnRect.Left - _scrnRect.Width / 2f) / _zoom);
                int bottom = (int)Math.Round((_visScrnRect.Bottom - _scrnRect.Top - _scrnRect.Height / 2f) / _zoom);

                // The source size is the unrotated size: the sub rectangle when set, otherwise the
                // raw frame.
                int srcwidth = SubImageDisplay == Rectangle.Empty ? _rawImageWidth : (ushort)SubImageDisplay.Width;
                int srcheight = SubImageDisplay == Rectangle.Empty ? _rawImageHeight : (ushort)SubImageDisplay.Height;

                int x1, y1, x2, y2;
                lock (_rawImageLock)
                {
                    // Only the four pure rotations are handled. Any flipped mode throws.
                    if (_rotateMode == RotateFlipType.RotateNoneFlipNone)
                    {
                        x1 = left + srcwidth / 2;
                        y1 = top + srcheight / 2;
                        x2 = right + srcwidth / 2;
                        y2 = bottom + srcheight / 2;
                    }
                    else if (_rotateMode == RotateFlipType.Rotate90FlipNone)
                    {
                        x1 = top + srcwidth / 2;
                        y1 = -left + srcheight / 2;
                        x2 = bottom + srcwidth / 2;
                        y2 = -right + srcheight / 2;
                    }
                    else if (_rotateMode == RotateFlipType.Rotate180FlipNone)
                    {
                        x1 = -left + srcwidth / 2;
                        y1 = -top + srcheight / 2;
                        x2 = -right + srcwidth / 2;
                        y2 = -bottom + srcheight / 2;
                    }
                    else if (_rotateMode == RotateFlipType.Rotate270FlipNone)
                    {
                        x1 = -top + srcwidth / 2;
                        y1 = left + srcheight / 2;
                        x2 = -bottom + srcwidth / 2;
                        y2 = right + srcheight / 2;
                    }
                    else
                    {
                        throw (new Exception("ImageZoomPan.VisibleImagePixelRectangle - unrecognized _rotateMode"));
                    }
                }

                // Rotation can swap which corner is smaller, so the rectangle is normalised with
                // Min and Abs.
                return new Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
            }
        }
        /// <summary>
        /// Gives the visible area in pixels of the displayed, already rotated image, measured from
        /// its top-left, with no rotation mapping. With zoom 2, screen rect at (0,0) and visible
        /// rect (200,100,400,300), the result is (100,50,200,150).
        /// </summary>
        public Rectangle RotatedVisibleImagePixelRectangle
        {
            get
            {
                int left = (int)Math.Round((_visScrnRect.Left - _scrnRect.Left) / _zoom);
                int top = (int)Math.Round((_visScrnRect.Top - _scrnRect.Top) / _zoom);
                int right = (int)Math.Round((_visScrnRect.Right - _scrnRect.Left) / _zoom);
                int bottom = (int)Math.Round((_visScrnRect.Bottom - _scrnRect.Top) / _zoom);

                return new Rectangle(Math.Min(left, right), Math.Min(top, bottom), Math.Abs(right - left), Math.Abs(bottom - top));
            }
        }

        public event VisibleImageRectangleChangedHandler VisibleImageRectangleChanged;
        /// <summary>
        /// Fits _image into the available area, scales by Zoom and clamps to that area. For a
        /// 400x300 image in 800x800, the scale is 2, so Zoom 1 gives 800x600 and Zoom 2 clamps to
        /// 800x800. If either side is 10 or less, or there is no image, the full available size is
        /// returned.
        /// </summary>
        public Size EstimateVisibleImageSize(int availWidth, int availHeight)
        {
            int chkWidth = 0;
            int chkHeight = 0;
            if (_image != null)
            {
                float wRatio = (float)availWidth / (float)_image.Width;
                float hRatio = (float)availHeight / (float)_image.Height;
                float scaleFactor = wRatio < hRatio ? wRatio : hRatio;
                chkWidth = (int)(Zoom * scaleFactor * _image.Width);
                chkHeight = (int)(Zoom * scaleFactor * _image.Height);
                if (chkWidth > availWidth)
                {
                    chkWidth = availWidth;
                }
                if (chkHeight > availHeight)
                {
                    chkHeight = availHeight;
                }
            }

            return chkWidth > 10 && chkHeight > 10 ? new Size(chkWidth, chkHeight) : new Size(availWidth, availHeight);
        }

        /// <summary>
        /// Setting this value only stores it; no refresh or resize follows.
        /// </summary>
        public Size LimitSize
        {
            get { return _availSize; }
            set { _availSize = value; }
        }

        #endregion
    }
}
