/*
 * Works out where a zoomed and panned bitmap sits on the control, paints it with its overlays, and
 * converts points between screen and raw-image coordinates. ComputeImageScreenRectangles derives
 * _scrnRect from _zoom and the pan offsets and clips it to the available area to get _visScrnRect.
 * When too little of the image shows, or the image leaves a gap, it nudges the pan offsets and
 * tries again. It then fills _srcRect and _dstRect and caches its inputs so that unchanged calls
 * return at once. OnPaint draws with the _srcRect and _dstRect left by the last successful
 * computation. The conversion methods read _scrnRect, _zoom, _rotateMode and the sub-image
 * rectangle, and the two raw-image conversions are exact inverses for the four plain rotations.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        /// <summary>
        /// Throws when the image or any resulting rectangle is under 5 pixels on a side. The loop
        /// may move the pan offsets, and each of its two corrections is allowed only once, so it
        /// always ends in a break or an exception.
        /// </summary>
        protected void ComputeImageScreenRectangles(System.Drawing.Bitmap image)
        {
            if (image == null || image.Width < 5 || image.Height < 5)
            {
                throw new Exception("ComputeImageScreenRectangles called with invalid image");
            }
            // Returns early only when all four rectangles are already valid and every input
            // recorded at the end of the last successful run is unchanged. Those inputs are the
            // control size, image size, available size, zoom, the stored xOffset and yOffset, and
            // the sub-image rectangle.
            if (_scrnRect.IsEmpty == false && _scrnRect.Width >= 5 && _scrnRect.Height >= 5 && _visScrnRect.IsEmpty == false && _visScrnRect.Width >= 5 && _visScrnRect.Height >= 5 && _srcRect.IsEmpty == false && _srcRect.Width >= 5 && _srcRect.Height >= 5 && _dstRect.IsEmpty == false && _dstRect.Width >= 5 && _dstRect.Height >= 5 && _prevThisSize == this.Size && _prevImageSize == image.Size && _prevAvailSize == _availSize && _prevZoom == _zoom && _prevXOffset == xOffset && _prevYOffset == yOffset && _prevSubRect == _subImageRect)
            {
                return;
            }
            // attemptedFix limits the off-screen correction to one try, and a second failure
            // throws. attemptedFill limits the gap correction to one try, and a second gap just
            // ends the loop.
            bool attemptedFix = false;
            bool attemptedFill = false;
            RectangleF vRect;
            while (true)
            {
				// Compute Screen Rectangle - this is where the image {zoom, _panXOffset, _panYOffset} wants to draw itself
                float _rWidth = _zoom * image.Width;
                float _rHeight = _zoom * image.Height;
                float _rLeft = -_panXOffset + this.Width / 2f - _rWidth / 2;
                float _rTop = -_panYOffset + this.Height / 2f - _rHeight / 2;
                RectangleF sRect = new RectangleF(_rLeft, _rTop, _rWidth, _rHeight);
                // DisplayCoordinatesChanged is raised only when the rectangle really changed. The
                // _inDisplayCoordinatesChanged flag stops a handler that triggers another
                // recompute from raising the event again recursively.
                if (_scrnRect != sRect)
                {
                    _scrnRect = sRect;

                    if (_scrnRect.IsEmpty == true || _scrnRect.Width < 5 || _scrnRect.Height < 5)
                    {
                        throw new Exception("ComputeImageScreenRectangles: Invalid _scrnRect");
                    }
                    if (DisplayCoordinatesChanged != null && (_inDisplayCoordinatesChanged == false))
                    {
                        _inDisplayCoordinatesChanged = true;
                        try
                        {
                            int tries = 0;
                            // Invoke needs a window handle, so this waits for one, up to 50 tries
                            // of 100 ms (5 seconds). After that Invoke is attempted anyway, and
                            // any exception is swallowed by the catch below.
                            while (this.IsHandleCreated==false && tries < 50)
                            {
                                System.Threading.Thread.Sleep(100);
                                tries++;
                            }
                            // Invoke runs the handler synchronously on the UI thread, so the
                            // reentrancy flag stays set until the handler has returned.
                            this.Invoke(new Action(() => 
                            {
                                DisplayCoordinatesChanged(this);
                            }));
                        }
                        catch (Exception ex) { _ = ex.Message; }
                        _inDisplayCoordinatesChanged = false;
                    }
                }
				// Compute the Actuall Visible Screen Rectangle - Which is the Screen Rectangle intersected with The Client Rectangle (Visible Area)
                Rectangle cRect = new Rectangle(0, 0, _availSize.Width, _availSize.Height);
                vRect = RectangleF.Intersect(_scrnRect, cRect);               
                    
                // When less than 5 pixels of the image overlap the area in either direction, the
                // pan is shifted once so that one image edge lands 5 pixels inside the area. If
                // the next pass still fails, it throws.
                if (vRect.IsEmpty == true || vRect.Width < 5 || vRect.Height < 5)
                {
                    if (attemptedFix == true)
                    {
                        throw new Exception("ComputeImageScreenRectangles: Invalid vRect");
                    }
                    attemptedFix = true;
                    float xFix = 0;
                    float yFix = 0;
                    // Example: _scrnRect.Right is -20, so xFix = 5 - (-20) = 25. Subtracting 25
                    // from _panXOffset raises _rLeft by 25, which brings Right to 5.
                    if (_scrnRect.Right < cRect.Left + 5)
                    {
                        xFix = (cRect.Left + 5) - _scrnRect.Right;
                    }
                    if (_scrnRect.Left > (cRect.Right - 5))
                    {
                        xFix = (cRect.Right - 5) - _scrnRect.Left;
                    }
                    if (_scrnRect.Bottom < cRect.Top + 5)
                    {
                        yFix = (cRect.Top + 5) - _scrnRect.Bottom;
                    }
                    if (_scrnRect.Top > cRect.Bottom - 5)
                    {
                        yFix = (cRect.Bottom - 5) - _scrnRect.Top;
                    }
                    // When none of the four edge tests matched, shifting the pan cannot help, so
                    // the method throws.
                    if (xFix == 0 && yFix == 0)
                    {
                        throw new Exception("ComputeImageScreenRectangles: Unable to adjust for valid vRect");
                    }
                    string dbg = string.Empty;
                    if (xFix != 0)
                    {
                        dbg += string.Format("xFix = {0}  _panXOffset {1} --> ", xFix, _panXOffset);
                        _panXOffset -= xFix;
                        dbg += string.Format("{0}   ", _panXOffset);
                    }
                    if (yFix != 0)
                    {
                        dbg += string.Format("yFix = {0}  _panYOffset {1} --> ", yFix, _panYOffset);
                        _panYOffset -= yFix;
                        dbg += string.Format("{0}   ", _panYOffset);
                    }
                    continue; // loop
                }
                // When the scaled image is at least as large as the area in one dimension, the
                // visible part is expected to fill that dimension exactly. Sizes are compared
                // after rounding to whole pixels.
                Size _clippedIntegerSize = Size.Round(_scrnRect.Size);
                Size vSize = Size.Round(vRect.Size);
                if ((_clippedIntegerSize.Width >= cRect.Width && vSize.Width != cRect.Width) || _clippedIntegerSize.Height >= cRect.Height && vSize.Height != cRect.Height)
                {
                    // A rounded visible size larger than the area is treated as an error.
                    if (vSize.Width > cRect.Width || vSize.Height > cRect.Height)
                    {
                        throw new Exception("ComputeImageScreenRectangles: Invalid vRect (too large)");
                    }
					// Smallest possible integer offset to adjust so that Visible Portion fills the ClientRectangle ... sort of
                    int xFix = 0;
                    int yFix = 0;
                    if (_clippedIntegerSize.Width >= cRect.Width && vSize.Width != cRect.Width)
                    {
                        xFix = cRect.Width - vSize.Width;
                        if (vRect.X != cRect.X)
                        {
                            xFix = -xFix;
                        }
                    }
                    if (_clippedIntegerSize.Height >= cRect.Height && vSize.Height != cRect.Height)
                    {
                        yFix = cRect.Height - vSize.Height;
                        if (vRect.Y != cRect.Y)
                        {
                            yFix = -yFix;
                        }
                    }
                    // This branch is tried once; if rounding still leaves a gap afterwards, the
                    // loop ends with the current visible part.
                    if (attemptedFill == true)
                    {
                        break;
                    }
                    attemptedFill = true;
                    _panXOffset -= xFix;
                    _panYOffset -= yFix;
                    continue; // loop
                }
                break;
            }
			// Save Image Zoom State variables to minimize calls
            _prevThisSize = this.Size;
            _prevImageSize = image.Size;
            _prevAvailSize = _availSize;
            _prevZoom = _zoom;
            _prevXOffset = xOffset;
            _prevYOffset = yOffset;
			_prevSubRect = _subImageRect;

            // Visible Portion of Screen Rectangle, in Screen Coordinates
            if (vRect != _visScrnRect)
            {
                _visScrnRect = vRect;
                if (VisibleImageRectangleChanged != null && (_inVisibleImageRectangleChanged == false))
                {
                    _inVisibleImageRectangleChanged = true;
                    try
                    {
                        this.Invoke(new Action(() =>
                        {
                            VisibleImageRectangleChanged(this);
                        }));
                    }
                    catch
                    {
                    }
                    _inVisibleImageRectangleChanged = false;
                }
            }
            // _srcRect is the source pixel rectangle that OnPaint uses to crop the alignment
            // overlay and to apply saturation. Like the other rectangles, it must be at least 5x5.
            _srcRect = RotatedVisibleImagePixelRectangle;
            if (_srcRect.IsEmpty == true || _srcRect.Width < 5 || _srcRect.Height < 5)
            {
                throw new Exception("ComputeImageScreenRectangles: Invalid _scr\\rcRect");
            }

            // _dstRect is _visScrnRect rounded to whole pixels. OnPaint draws every image layer
            // into it.
            _dstRect = Rectangle.Round(_visScrnRect);
            if (_dstRect.IsEmpty == true || _dstRect.Width < 5 || _dstRect.Height < 5)
            {
                throw new Exception("ComputeImageScreenRectangles: Invalid _dstRect");
            }
        }

        #region OnPaint

        /// <summary>
        /// All drawing happens inside _imageLock, so _image is read under the same lock as any
        /// other code that takes it. Layers go down in this order: image, alignment overlay,
        /// saturation, grid, region segments, distances, annotations and ROIs, tooltip, then the
        /// banner and the waiting label. Any exception is swallowed, which leaves the control
        /// partly drawn instead of failing the paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            _lastPaint = DateTime.Now;
            _msMvInv = 0;
            base.OnPaint(e);
            try
            {
                lock (_imageLock)
                {
                    if (_image != null)
                    {
                        Graphics g = e.Graphics;

                        if (ShowAlignmentOverlay)
                        {
                            // Draw the previous image with opacity
                            using (Bitmap fadedImage = DrawingTools.SetImageOpacity(_image, (1 - _alignOvlyOpacity)))
                            {
                                g.DrawImage(fadedImage, _dstRect);
                            }
                        }
                        else
                        {
                            // Draw the original image normally
                            g.DrawImage(_image, _dstRect);
                        }

                        if (ShowAlignmentOverlay)
                        {
                            // The overlay is faded and rotated with the same _rotateMode as the
                            // image. Its _srcRect part is copied into a bitmap of that size so it
                            // lines up with the visible part of the image, and that bitmap is
                            // stretched into _dstRect. Both temporary bitmaps are created on each
                            // paint and disposed afterwards.
                            Bitmap rotatedOverlay = DrawingTools.SetImageOpacity(_alignmentOverlay, _alignOvlyOpacity);  // Set opacity for the overlay

                            // Rotate the opacity-adjusted overlay image
                            rotatedOverlay.RotateFlip(_rotateMode);

                            Bitmap m_img2 = new Bitmap(_srcRect.Width, _srcRect.Height, rotatedOverlay.PixelFormat);
                            RectangleF srcPartRecF = new RectangleF(0, 0, _srcRect.Width, _srcRect.Height);

                            // Throws GDI+ Vague exception if this._alignmentOverlay.Width == 0 || _alignmentOverlay.Height == 0
                            using (Graphics g2 = Graphics.FromImage(m_img2))
                            {
                                g2.DrawImage(rotatedOverlay, srcPartRecF, _srcRect, GraphicsUnit.Pixel);
                            }

                            // Now, draw the rotated and opacity-adjusted overlay image on top of the original image
                            g.DrawImage(m_img2, _dstRect);
                            m_img2.Dispose();
                            rotatedOverlay.Dispose();
                        }

                        // Saturation and the grid are skipped while any of the four edit flags is
                        // set. Each overlay below is clipped to _visScrnRect so nothing is drawn
                        // outside the image, and ResetClip clears the clip before the next layer.
                        if (_saturationEnabled && !_annotationsEditActive && !_regionEditActive && !_distMarkersEditActive && !_segObjEditActive)
                        {
                            g.SetClip(_visScrnRect);
                            SaturationHelper.ApplySaturation(g, _srcRect, _dstRect, _saturationOverlay);
                            g.ResetClip();
                        }

                        if (this.GridEnabled == true && _annotationsEditActive==false && _regionEditActive==false && _distMarkersEditActive==false && _segObjEditActive==false)
                        {
                            // The grid is drawn only when a screen grid size and an anchor both
                            // exist. It spans the client width and height, but the clip keeps it
                            // on the image.
                            if (this.GridSizeScreen.IsEmpty==false && this.GridAnchorScreen.HasValue)
                            {
                                g.SetClip(_visScrnRect);

                                GridHelper.DrawGrid(g, _gridColor, this.GridAnchorScreen.Value, this.GridSizeScreen, this.ClientRectangle.Width, this.ClientRectangle.Height);

                                g.ResetClip();
                            }
                        }

                        if (_regionEditActive == true)
                        {
                            g.SetClip(_visScrnRect);
                            DrawRegionSegments(g, _regionEditType);
                            g.ResetClip();
                        }
                        if (_distMarkersEditActive == true)
                        {
                            g.SetClip(_visScrnRect);
                            DrawDistances(g, _distMarkersEditActive);
                            g.ResetClip();
                        }
                        if ((_allowAnnotations || _roiMode != enROIMode.None) && _regionEditActive == false && _distMarkersEditActive == false && _segObjEditActive == false)
                        {
                            g.SetClip(_visScrnRect);
                            // When _shifted is set, ROIs are drawn an extra time before the
                            // annotations, and the flag is cleared so this applies to one paint
                            // only. ROIs are then drawn again on top of the annotations.
                            if (_shifted)
                            {
                                if (_roiMode != enROIMode.None)
                                {
                                    DrawRois(g, null);
                                }
                                _shifted = false;
                            }
                            if (_allowAnnotations || _allowRoiArray)
                            {
                                DrawAnnotations(g);
                            }

                            if (_roiMode != enROIMode.None)
                            {
                                DrawRois(g, null);
                            }
                            g.ResetClip();
                        }
                        // The tooltip shows only while the mouse is inside the control, as set by
                        // MouseEnter and MouseLeave. The box is the measured text plus 10 pixels
                        // each way, placed 10 pixels from the cursor on the side facing _centerPt.
                        // Example: text 80x20 gives a 90x30 box; cursor (700,100) with centre
                        // (400,300) puts the box at (600,110).
                        if ((int)_tooltipMode != 0 && _showToolTip)
                        {
                            SolidBrush stb = new SolidBrush(_tooltipForeColor);
                            SolidBrush srb = new SolidBrush(_tooltipBackColor);
                            StringFormat fmt = new StringFormat();
                            fmt.Alignment = StringAlignment.Center;
                            fmt.LineAlignment = StringAlignment.Center;
                            // _tooltip stays locked while its Text and Rect are written. Rect
                            // keeps the last drawn box.
                            lock (_tooltip)
                            {
                                if (!_tooltip.Cursor.IsEmpty)
                                {
                                    _tooltip.Text = GetTooltipText(_tooltip.Image, _tooltip.Raw);
                                    if (_tooltip.Text != null && _tooltip.Text.Length > 0)
                                    {
                                        Size sz = TextRenderer.MeasureText(_tooltip.Text, _tooltipFont);
                                        sz.Width += 10;
                                        sz.Height += 10;

                                        Point pt = _tooltip.Cursor;
                                        if (_tooltip.Cursor.X > _centerPt.X)
                                        {
                                            pt.X -= (sz.Width + 10);
                                        }
                                        else
                                        {
                                            pt.X += 10;
                                        }
                                        if (_tooltip.Cursor.Y > _centerPt.Y)
                                        {
                                            pt.Y -= (sz.Height + 10);
                                        }
                                        else
                                        {
                                            pt.Y += 10;
                                        }

                                        _tooltip.Rect = new System.Drawing.Rectangle(pt, sz);
                                        g.FillRectangle(srb, _tooltip.Rect);
                                        g.DrawString(_tooltip.Text, _tooltipFont, stb, _tooltip.Rect, fmt);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // no image
                        Graphics g = e.Graphics;
                        // With no image, the whole clip area is filled with BackColor.
                        RectangleF r = g.ClipBounds;
                        SolidBrush brush = new SolidBrush(this.BackColor);
                        g.FillRectangle(brush, r);
                    }

                    // The banner is drawn even without an image, centred on _centerPt. It is drawn
                    // first in black, then 2 pixels up and to the left in _colorBanner, so the
                    // black copy shows as a shadow.
                    if (_bannerMsg!=null && _bannerMsg.Length > 0)
                    {
                        Graphics g = e.Graphics;
                        SizeF bannerSize = g.MeasureString(_bannerMsg, _fontBanner);
                        PointF ptBanner = new PointF(_centerPt.X - bannerSize.Width / 2, _centerPt.Y - bannerSize.Height / 2);
                        SolidBrush brushWhite = new SolidBrush(Color.Black);
                        SolidBrush brushColor = new SolidBrush( _colorBanner);
                        g.DrawString(_bannerMsg, _fontBanner, brushWhite, ptBanner);
                        ptBanner.X -= 2;
                        ptBanner.Y -= 2;
                        g.DrawString(_bannerMsg, _fontBanner, brushColor, ptBanner);
                        brushWhite.Dispose();
                        brushColor.Dispose();
                    }
                    // Uses the same two-pass shadow as the banner, with white text over a black
                    // offset copy.
                    if (_extFrameWait == true)
                    {
                        string label = "Waiting for Externally Triggered Frames";
                        Graphics g = e.Graphics;
                        SizeF labelSize = g.MeasureString(label, _fontEFW);
                        PointF ptLabel = new PointF(_centerPt.X - labelSize.Width / 2, _centerPt.Y - labelSize.Height / 2);
                        SolidBrush brushWhite = new SolidBrush(Color.Black);
                        SolidBrush brushBlack = new SolidBrush(Color.White);
                        g.DrawString(label, _fontEFW, brushWhite, ptLabel);
                        ptLabel.X -= 2;
                        ptLabel.Y -= 2;
                        g.DrawString(label, _fontEFW, brushBlack, ptLabel);
                        brushWhite.Dispose();
                        brushBlack.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion  //OnPaint

        #region Conversion methods

        /// <summary>
        /// Divides the screen offset from the image's top-left corner by _zoom, truncates it to
        /// whole pixels, and adds the sub-image origin when one is set. Unlike ScreenToRawImage, it
        /// applies no rotation. Example: Left 100, zoom 2, x 300 gives 100. It returns null before
        /// the first screen rectangle exists.
        /// </summary>
        public Point? ScreenToImage(Point scrnPt)
        {
            if (_scrnRect.IsEmpty == false)
            {
                int x = (int)(Math.Round(scrnPt.X - _scrnRect.Left) / _zoom);
                int y = (int)(Math.Round(scrnPt.Y - _scrnRect.Top) / _zoom);
                if (SubImageDisplay != System.Drawing.Rectangle.Empty)
                {
                    x = x + SubImageDisplay.X;
                    y = y + SubImageDisplay.Y;
                }
                return new Point(x,y);
            }
            return null;
        }

        // screen to raw image pixel coordinate conversion
        public PointF ScreenToWorld(Point scrnPt)
        {
            // Returns (0,0) whenever ScreenToRawImage yields null.
            PointF pt = PointF.Empty;
            PointF? p = ScreenToRawImage(new PointF(scrnPt.X, scrnPt.Y));
            if (p != null)
            {
                pt = p.Value;
            }
            return pt;
        }
        public bool CanConvertScreenToImage { get { return _rawImageValid && !_scrnRect.IsEmpty; } }

        /// <summary>
        /// Measures the point's offset from the centre of _scrnRect in image pixels, reverses the
        /// rotation around the centre of the raw image or sub-image, and adds the sub-image origin.
        /// Example with no rotation: _scrnRect (100,50,800,600), zoom 2, point (500,350), raw
        /// 400x300 gives rawX = rawY = 0, so the result is (200,150). Flipped rotate modes throw.
        /// </summary>
        public PointF? ScreenToRawImage(PointF scrnPt)
        {
            if (_rawImageValid && !_scrnRect.IsEmpty)
            {
                float x, y;
                float rawX = (scrnPt.X - _scrnRect.Left - (float)_scrnRect.Width / 2) / _zoom;
                float rawY = (scrnPt.Y - _scrnRect.Top - (float)_scrnRect.Height / 2) / _zoom;
                float rWidth = 0;
                float rHeight = 0;
                float subX = 0;
                float subY = 0;
                // The width and height are copied under their own locks. A non-empty sub-image
                // rectangle replaces them and supplies the offset.
                lock (_rawImageLock)
                {
                    rWidth = _rawImageWidth;
                    rHeight = _rawImageHeight;
                }
                lock (_subImageLock)
                {
                    if (!_subImageRect.IsEmpty)
                    {
                        rWidth = _subImageRect.Width;
                        rHeight = _subImageRect.Height;
                        subX = _subImageRect.X;
                        subY = _subImageRect.Y;
                    }
                }
                if (_rotateMode == RotateFlipType.RotateNoneFlipNone)
                {
                    x = rawX + rWidth / 2;
                    y = rawY + rHeight / 2;
                }
                else if (_rotateMode == RotateFlipType.Rotate90FlipNone)
                {
                    x = rawY + rWidth / 2;
                    y = -rawX + rHeight / 2;
                }
                else if (_rotateMode == RotateFlipType.Rotate180FlipNone)
                {
                    x = -rawX + rWidth / 2;
                    y = -rawY + rHeight / 2;
                }
                else if (_rotateMode == RotateFlipType.Rotate270FlipNone)
                {
                    x = -rawY + rWidth / 2;
                    y = rawX + rHeight / 2;
                }
                else
                {
                    throw new Exception("ImageZoomPan.ScreenToRawImage - unrecognized _rotateMode");
                }
                return new PointF(x + subX, y + subY);
            }
            return null;
        }
        /// <summary>
        /// Reverses ScreenToRawImage. When the screen rectangle or the raw image is missing, it
        /// first waits up to 20 tries of 100 ms (2 seconds), and it returns null if they are still
        /// unavailable. The inner lock on _rawImageLock is the same monitor the thread already
        /// holds, so it re-enters instead of blocking. Example: (200,150) with the values used
        /// above maps back to (500,350).
        /// </summary>
        public PointF? RawImageToScreen(PointF rImgPt)
        {
            PointF? pt = null;
            if (_scrnRect.IsEmpty==true || _rawImage==null)
            {
                var limit = 20;
                while ((_scrnRect.IsEmpty || _rawImageValid==false) && limit>0)
                {
                    limit--;
                    Thread.Sleep(100);
                }
            }
            lock (_rawImageLock)
            {
                if (_rawImage!=null && _scrnRect.IsEmpty==false)
                {
                    float rImgX = rImgPt.X;
                    float rImgY = rImgPt.Y;
                    float pnX;
                    float pnY;
                    float wX = 0;
                    float wY = 0;
                    lock (_rawImageLock)
                    {
                        wX = _rawImageWidth;
                        wY = _rawImageHeight;
                    }
                    lock (_subImageLock)
                    { 
                        if (!_subImageRect.IsEmpty)
                        {
                            wX = _subImageRect.Width;
                            wY = _subImageRect.Height;
                            rImgX -= _subImageRect.X;
                            rImgY -= _subImageRect.Y;
                        }
                    }
                    if (_rotateMode == RotateFlipType.RotateNoneFlipNone)
                    {
                        pnX = rImgX - wX / 2;
                        pnY = rImgY - wY / 2;
                    }
                    else if (_rotateMode == RotateFlipType.Rotate90FlipNone)
                    {
                        // For 90 degrees this inverts x = rawY + w/2 and y = -rawX + h/2: rawY = x
                        // - w/2 and rawX = -y + h/2.
                        pnY = rImgX - wX / 2;
                        pnX = -rImgY + wY / 2;
                    }
                    else if (_rotateMode == RotateFlipType.Rotate180FlipNone)
                    {
                        pnX = -rImgX + wX / 2;
                        pnY = -rImgY + wY / 2;
                    }
                    else if (_rotateMode == RotateFlipType.Rotate270FlipNone)
                    {
                        pnY = -rImgX + wX / 2;
                        pnX = rImgY - wY / 2;
                    }
                    else
                    {
                        throw new Exception("ImageZoomPan.RawImageToScreen - unrecognized _rotateMode");
                    }
                    float pX = _zoom * pnX + _scrnRect.Left + (float)_scrnRect.Width / 2;
                    float pY = _zoom * pnY + _scrnRect.Top + (float)_scrnRect.Height/2;
                    pt = new PointF(pX, pY);
                }
            }
            return pt;
        }
        /// <summary>
        /// The difference of the two raw-image points, truncated toward zero for each axis. It
        /// returns null when either point cannot be converted.
        /// </summary>
        public Point? ScreenToRawImageDistance(Point scrnPt1, Point scrnPt2)
        {
            PointF? rImgPt1 = ScreenToRawImage(new PointF(scrnPt1.X, scrnPt1.Y));
            PointF? rImgPt2 = ScreenToRawImage(scrnPt2);
            if (rImgPt1 == null || rImgPt2 == null)
            {
                return null;
            }
            return new Point((int)(rImgPt2.Value.X - rImgPt1.Value.X), (int)(rImgPt2.Value.Y - rImgPt1.Value.Y));
        }
        /// <summary>
        /// The integer difference of two ScreenToImage points, so no rotation is involved. It
        /// returns null before a screen rectangle exists.
        /// </summary>
        public Point? ScreenToImageDistance(Point scrnPt1, Point scrnPt2)
        {
            Point? imgPt1 = ScreenToImage(scrnPt1);
            Point? imgPt2 = ScreenToImage(scrnPt2);
            if (imgPt1 == null || imgPt2 == null)
            {
                return null;
            }
            return new Point(imgPt2.Value.X - imgPt1.Value.X, imgPt2.Value.Y - imgPt1.Value.Y);
        }
        /// <summary>
        /// Maps two points 10 screen pixels apart diagonally around _centerPt and returns raw
        /// pixels per screen pixel. For example, zoom 2 gives a span of 5 and a factor of 0.5. It
        /// throws when either point cannot be converted or when the x and y spans differ by more
        /// than 0.1.
        /// </summary>
        public float ScreenToImageFactor
        {
            get
            {
                PointF pt1 = new PointF(_centerPt.X - 5, _centerPt.Y - 5);
                PointF pt2 = new PointF(_centerPt.X + 5, _centerPt.Y + 5);
                PointF? rpt1 = ScreenToRawImage(pt1);
                PointF? rpt2 = ScreenToRawImage(pt2);
                if (rpt1 == null || rpt2 == null)
                {
                    throw new Exception("ImageZoomPan.ScreenToImageFactor - internal inconsistency (center pt)");
                }
                var dX = Math.Abs(rpt1.Value.X - rpt2.Value.X);
                var dY = Math.Abs(rpt1.Value.Y - rpt2.Value.Y);
                if (Math.Abs(dX - dY) > 0.1)
                {
                    throw new Exception("ImageZoomPan.ScreenToImageFactor - internal inconsistency (assymetry)");
                }
                return dX / 10;
            }
        } 

        #endregion  //conversion methods

        #region GENERIC PROPERTIES

        /// <summary>
        /// Returns the whole client area, not _scrnRect or _visScrnRect.
        /// </summary>
        public Rectangle ScreenImageRectangle
        {
            get {
                return this.ClientRectangle;
            }
        }
        public Point ScreenImageCenterPoint
        {
            get { return _centerPt; }
        }

        #endregion  //GENERIC PROPERTIES

        /// <summary>
        /// Converts the cursor to a raw-image point first and passes both the cursor position and
        /// that point to ZoomIn or ZoomOut. A positive Delta zooms in and anything else zooms out.
        /// Nothing happens when zoom and pan are disabled or the point cannot be converted.
        /// </summary>
        private void ImageZoomPan_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!_allowZoomPan)
            {
                return;
            }
            PointF? rImgPt = ScreenToRawImage(new Point(e.X, e.Y));
            if (rImgPt == null)
            {
                return;
            }

            if (e.Delta > 0)
            {
                ZoomIn(new PointF(e.X, e.Y), rImgPt.Value);
            }
            else
            {
                ZoomOut(new PointF(e.X, e.Y), rImgPt.Value);
            }
            RawImageToScreen(rImgPt.Value);
        }
        /// <summary>
        /// Only sets the flag. The tooltip appears on the next paint that has a cursor position.
        /// </summary>
        private void ImageZoomPan_MouseEnter(object sender, EventArgs e)
        {
            if ((int)_tooltipMode != 0)
            {
                _showToolTip = true;
            }
        }
        /// <summary>
        /// Invalidates the control so the next paint erases the tooltip that was drawn last.
        /// </summary>
        private void ImageZoomPan_MouseLeave(object sender, EventArgs e)
        {
            if ((int)_tooltipMode != 0)
            {
                _showToolTip = false;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Only queues a repaint. OnPaint draws with the rectangles already computed and does not
        /// recompute them.
        /// </summary>
        public void RedrawImage()
        {
            this.Invalidate();
        }

        public event ImageClickedHandler ImageClicked;
    }
}
