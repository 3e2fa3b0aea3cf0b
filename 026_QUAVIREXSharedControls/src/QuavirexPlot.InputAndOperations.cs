/*
 * Draws cursor markers, fills the cursor readout, routes mouse and keyboard input, lays out the
 * cursor display, refreshes cached bitmaps, finds data points near a screen position and steps the
 * active cursor through the data. Arrow keys reach OnKeyDown, which picks a Bump method.
 * BumpActiveCursor gets the visible range, moves by whole points or by tenths through
 * BumpMicrocursor, writes the new values into the cursor, then updates the readout, notifies
 * listeners and invalidates. LocateCursor picks NearestDataPoint when snapping and
 * InterpolatePoint otherwise. RefreshDisplay drops the background bitmap and then calls
 * RefreshData, which drops the off-screen bitmap and invalidates; both first wait until
 * paintActive.Flag is clear.
 */
namespace QUAVIREX.Shared.Controls
{
  using System;


  using System.ComponentModel;

  using System.Drawing;
  using System.Drawing.Text;
  using System.Threading;
  using System.Windows.Forms;


//============================================================================


  public abstract partial class QuavirexPlot : UserControl, ISupportInitialize, IDrawable, IOverlayable, IOpacity
  {
    //
    // Methods
    //
      #region Methods
      #region Drawing methods
      /// <summary>
      /// Draws a cursor flag at the indicated coordinate.
      /// </summary>
      /// <param name="grf"></param>
      /// <param name="cursPen"></param>
      /// <param name="p"></param>
      /// <param name="type"></param>
      protected virtual void DrawCursorFlag(System.Drawing.Graphics grf, System.Drawing.Pen cursPen, PointF p, PlotCursorFlagType type, float size)
      {
        // The marker is centred on p within a box of side size; for size 8, half is 4 and the
        // square runs from p.X-4 to p.X+4.
        float half = size / 2;
        // The brush takes the pen colour and is only painted with by the filled variants.
        System.Drawing.Brush bkrBrush = new SolidBrush(cursPen.Color);
        // Only the filled diamond and the filled triangles allocate the vertex array.
        System.Drawing.PointF[] fillPts = null;
        switch (type)
        {
          // None draws nothing and leaves at once.
          case PlotCursorFlagType.None:
            return;
          case PlotCursorFlagType.Square:
          case PlotCursorFlagType.Square_Plus:
          case PlotCursorFlagType.Square_X:
          case PlotCursorFlagType.Square_HBar:
          case PlotCursorFlagType.Square_VBar:
            // The outline square is drawn first for all five square variants; the inner switch
            // then adds centre lines of length size inside it.
            grf.DrawRectangle(cursPen, p.X - half, p.Y - half, size, size);
            switch (type)
            {
              case PlotCursorFlagType.Square_Plus:
                grf.DrawLine(cursPen, p.X, p.Y - half, p.X, p.Y + half);
                grf.DrawLine(cursPen, p.X - half, p.Y, p.X + half, p.Y);
                break;
              case PlotCursorFlagType.Square_X:
                grf.DrawLine(cursPen, p.X - half, p.Y - half, p.X + half, p.Y + half);
                grf.DrawLine(cursPen, p.X - half, p.Y + half, p.X + half, p.Y - half);
                break;
              case PlotCursorFlagType.Square_HBar:
                grf.DrawLine(cursPen, p.X - half, p.Y, p.X + half, p.Y);
                break;
              case PlotCursorFlagType.Square_VBar:
                grf.DrawLine(cursPen, p.X, p.Y - half, p.X, p.Y + half);
                break;
              default:
                break;
            }
            break;
          case PlotCursorFlagType.Diamond:
            // Line-drawn diamonds and triangles grow half by one pixel, so for size 8 they reach 5
            // pixels from p; the left diamond vertex sits one pixel further out, at p.X - half -
            // 1.
            half += 1;
            grf.DrawLine(cursPen, p.X - half - 1, p.Y, p.X, p.Y - half);
            grf.DrawLine(cursPen, p.X, p.Y - half, p.X + half, p.Y);
            grf.DrawLine(cursPen, p.X + half, p.Y, p.X, p.Y + half);
            grf.DrawLine(cursPen, p.X, p.Y + half, p.X - half, p.Y);
            break;
          case PlotCursorFlagType.Circle:
          case PlotCursorFlagType.Circle_Plus:
          case PlotCursorFlagType.Circle_X:
          case PlotCursorFlagType.Circle_HBar:
          case PlotCursorFlagType.Circle_VBar:
            // The circle is inscribed in the same box as the square, so both families line up at
            // equal size.
            grf.DrawEllipse(cursPen, p.X - half, p.Y - half, size, size);
            switch (type)
            {
              case PlotCursorFlagType.Circle_Plus:
                grf.DrawLine(cursPen, p.X, p.Y - half, p.X, p.Y + half);
                grf.DrawLine(cursPen, p.X - half, p.Y, p.X + half, p.Y);
                break;
              case PlotCursorFlagType.Circle_X:
                grf.DrawLine(cursPen, p.X - half, p.Y - half, p.X + half, p.Y + half);
                grf.DrawLine(cursPen, p.X - half, p.Y + half, p.X + half, p.Y - half);
                break;
              case PlotCursorFlagType.Circle_HBar:
                grf.DrawLine(cursPen, p.X - half, p.Y, p.X + half, p.Y);
                break;
              case PlotCursorFlagType.Circle_VBar:
                grf.DrawLine(cursPen, p.X, p.Y - half, p.X, p.Y + half);
                break;
              default:
                break;
            }
            break;
          case PlotCursorFlagType.UpTriangle:
            // Screen Y grows downward, so the apex at p.Y - half points up and the base runs along
            // p.Y + half.
            half += 1;
            grf.DrawLine(cursPen, p.X - half, p.Y + half, p.X, p.Y - half);
            grf.DrawLine(cursPen, p.X, p.Y - half, p.X + half, p.Y + half);
            grf.DrawLine(cursPen, p.X + half, p.Y + half, p.X - half, p.Y + half);
            break;
          case PlotCursorFlagType.DownTriangle:
            half += 1;
            // The mirror of the up triangle: the base runs along p.Y - half and the apex is at p.Y
            // + half.
            grf.DrawLine(cursPen, p.X - half, p.Y - half, p.X, p.Y + half);
            grf.DrawLine(cursPen, p.X, p.Y + half, p.X + half, p.Y - half);
            grf.DrawLine(cursPen, p.X + half, p.Y - half, p.X - half, p.Y - half);
            break;
          case PlotCursorFlagType.Square_Filled:
            // Filled variants paint with the brush and draw no outline, so their edges are softer
            // than the outlined shapes of the same size.
            grf.FillRectangle(bkrBrush, p.X - half, p.Y - half, size, size);
            break;
          case PlotCursorFlagType.Diamond_Filled:
            half += 1;
            // The vertices match the outlined diamond, including the extra pixel on the left
            // vertex.
            fillPts = new System.Drawing.PointF[4];
            fillPts[0] = new PointF(p.X - half - 1, p.Y);
            fillPts[1] = new PointF(p.X, p.Y - half);
            fillPts[2] = new PointF(p.X + half, p.Y);
            fillPts[3] = new PointF(p.X, p.Y + half);
            grf.FillPolygon(bkrBrush, fillPts);
            break;
          case PlotCursorFlagType.Circle_Filled:
            grf.FillEllipse(bkrBrush, p.X - half, p.Y - half, size, size);
            break;
          case PlotCursorFlagType.UpTriangle_Filled:
            half += 1;
            fillPts = new PointF[3];
            fillPts[0] = new PointF(p.X - half, p.Y + half);
            fillPts[1] = new PointF(p.X, p.Y - half);
            fillPts[2] = new PointF(p.X + half, p.Y + half);
            grf.FillPolygon(bkrBrush, fillPts);
            break;
          case PlotCursorFlagType.DownTriangle_Filled:
            half += 1;
            fillPts = new PointF[3];
            fillPts[0] = new PointF(p.X - half, p.Y - half);
            fillPts[1] = new PointF(p.X, p.Y + half);
            fillPts[2] = new PointF(p.X + half, p.Y - half);
            grf.FillPolygon(bkrBrush, fillPts);
            break;
          case PlotCursorFlagType.Plus:
            grf.DrawLine(cursPen, p.X, p.Y - half, p.X, p.Y + half);
            grf.DrawLine(cursPen, p.X - half, p.Y, p.X + half, p.Y);
            break;
          case PlotCursorFlagType.X:
            grf.DrawLine(cursPen, p.X - half, p.Y - half, p.X + half, p.Y + half);
            grf.DrawLine(cursPen, p.X - half, p.Y + half, p.X + half, p.Y - half);
            break;
          default:
            // Any other type draws two crossing lines whose right ends reach p.X + size instead of
            // p.X + half; for size 8 the mark spans from p.X-4 to p.X+8.
            grf.DrawLine(cursPen, p.X - half, p.Y - half, p.X + size, p.Y + half);
            grf.DrawLine(cursPen, p.X - half, p.Y + half, p.X + size, p.Y - half);
            break;
        }
        // The brush is released once the shape has been drawn.
        bkrBrush.Dispose();
      }


      /// <summary>
      /// Callback for the derived class to draw cursors.
      /// </summary>
      protected virtual void DrawActiveOverlays(System.Drawing.Graphics grf) { }
      #endregion

      #region Cursor methods
      /// <summary>
      /// Update the cursor windows that show the cursor position values. Some of this was formerly done in
      /// PositionCursors. Note that if the plot has more than one axis, the additional axes are for textual display
      /// of cursor information only.
      /// </summary>
      protected virtual void UpdateCursorDisplay()
      {
        // With cursors off, no cursors, or no display, the readout is cleared if a display exists,
        // and nothing else happens.
        if (modeCursors == PlotCursorMode.Off || cursorsList.Count <= 0 || cursorDisplay == null)
        {
          if (cursorDisplay != null)
          {
            cursorDisplay.ClearDisplay();
          }
          return;
        }
        // Only these four modes write readouts; any other mode leaves the display as it was.
        if (modeCursors == PlotCursorMode.Single || modeCursors == PlotCursorMode.Differential || 
          modeCursors == PlotCursorMode.Harmonic || modeCursors == PlotCursorMode.Sideband)
        {
          // Each array has one slot per data dimension, up to three.
          object[] valA = new object[3];
          object[] valR = new object[3];
          string[] sActive = new string[3] { "", "", "" };
          int iCurA = -1;
          int iCurR = -1;
          Cursor cursNext = null;
          // Each cursor counts as active when its Reference is null and as reference otherwise; if
          // the list holds more than one of either kind, the later one overwrites the earlier
          // values.
          for (int i = 0; i < cursorsList.Count; i++)
          {
            cursNext = (Cursor)cursorsList[i];
            if (cursNext.Reference == null)
            {
              iCurA = i;
              // Get the original cursor values
              cursNext.GetValues(out valA[0], out valA[1], out valA[2]);
              // Convert coordinates to normal in log-axes
              NormalizeCoordinates(ref valA[0], ref valA[1], ref valA[2]);
              // Re-order coordinates to match data order
              OrderCoordinates(ref valA[0], ref valA[1], ref valA[2]);
            }
            else
            {
              iCurR = i;
              // Get the reference cursor values
              cursNext.GetValues(out valR[0], out valR[1], out valR[2]);
              // Convert coordinates to normal in log-axes
              NormalizeCoordinates(ref valR[0], ref valR[1], ref valR[2]);
              // Re-order coordinates to match data order
              OrderCoordinates(ref valR[0], ref valR[1], ref valR[2]);
            }
          }
          // A difference needs both cursors; without either one the difference row is hidden.
          if (iCurA >= 0 && iCurR >= 0)
          {
            string[] sDiff = new string[3] { "", "", "" };
            // Difference values
            for (int i = 0; i < dataSetDimensions; i++)
            {
              // Differences are formatted by each axis in the data's own order, which is why both
              // values were normalised and reordered first.
              sDiff[i] = axis[i].GetUnLogDifferenceString(valA[i], valR[i], sCursInfoFormat[i]);
            }
            // axisDataIndex picks, for each display position, which data dimension's string goes
            // there; slots past dataSetDimensions stay empty strings.
            cursorDisplay.SetDifferenceValues(sDiff[this.axisDataIndex[0]], sDiff[this.axisDataIndex[1]], sDiff[this.axisDataIndex[2]], false);
          }
          else
          {
            cursorDisplay.ShowDifference(false, false);
          }
          if (iCurR >= 0)
          {
            string[] sReference = new string[3] { "", "", "" };
            // Reference values
            for (int i = 0; i < dataSetDimensions; i++)
            {
              sReference[i] = axis[i].GetUnLogValueString(valR[i], sCursInfoFormat[i]);
            }
            // Of the display calls here, only the active-value and active-hide calls at the end
            // pass true as their last argument.
            cursorDisplay.SetReferenceValues(sReference[this.axisDataIndex[0]], sReference[this.axisDataIndex[1]], sReference[this.axisDataIndex[2]], false);
          }
          else
          {
            cursorDisplay.ShowReference(false, false);
          }
          if (iCurA >= 0)
          {
            // Active values
            for (int i = 0; i < dataSetDimensions; i++)
            {
              sActive[i] = axis[i].GetUnLogValueString(valA[i], sCursInfoFormat[i]);
            }
            cursorDisplay.SetActiveValues(sActive[this.axisDataIndex[0]], sActive[this.axisDataIndex[1]], sActive[this.axisDataIndex[2]], true);
          }
          else
          {
            cursorDisplay.ShowActive(false, true);
          }
        }
      }

      /// <summary>
      /// Overlay panes forward their mouse-down here. Pane-local coordinates are shifted by the
      /// pane's Location into plot coordinates: a click at (10, 5) in a pane at (40, 0) becomes
      /// (50, 5). Events from any other sender are dropped.
      /// </summary>
      public void DoMouseDown(object sender, MouseEventArgs e)
      {
        OverlayPane pane = (sender as OverlayPane);
        if (pane != null)
        {
          // Convert the coordinates
          MouseEventArgs argsRef = null;
          // The two pane checks are independent rather than else-if, so if both entries are the
          // same pane the second assignment stands.
          if (pane == this.overlayPane[0])
          {
            // Use left yIndex value
            argsRef = new MouseEventArgs(e.Button, e.Clicks, e.X + this.overlayPane[0].Location.X, e.Y + this.overlayPane[0].Location.Y, e.Delta);
          }
          if (pane == this.overlayPane[1])
          {
            // Use right yIndex value
            argsRef = new MouseEventArgs(e.Button, e.Clicks, e.X + this.overlayPane[1].Location.X, e.Y + this.overlayPane[1].Location.Y, e.Delta);
          }
          if (argsRef != null)
          {
            OnMouseDown(argsRef);
          }
        }
      }

      /// <summary>
      /// Same translation as DoMouseDown, feeding OnMouseMove.
      /// </summary>
      public void DoMouseMove(object sender, MouseEventArgs e)
      {
        OverlayPane pane = (sender as OverlayPane);
        if (pane != null)
        {
          // Convert the coordinates
          MouseEventArgs argsRef = null;
          if (pane == this.overlayPane[0])
          {
            // Use left yIndex value
            argsRef = new MouseEventArgs(e.Button, e.Clicks, e.X + this.overlayPane[0].Location.X, e.Y + this.overlayPane[0].Location.Y, e.Delta);
          }
          if (pane == this.overlayPane[1])
          {
            // Use right yIndex value
            argsRef = new MouseEventArgs(e.Button, e.Clicks, e.X + this.overlayPane[1].Location.X, e.Y + this.overlayPane[1].Location.Y, e.Delta);
          }
          if (argsRef != null)
          {
            OnMouseMove(argsRef);
          }
        }
      }

      /// <summary>
      /// Same translation as DoMouseDown, feeding OnMouseUp.
      /// </summary>
      public void DoMouseUp(object sender, MouseEventArgs e)
      {
        OverlayPane pane = (sender as OverlayPane);
        if (pane != null)
        {
          // Convert the coordinates
          MouseEventArgs argsRef = null;
          if (pane == this.overlayPane[0])
          {
            // Use left yIndex value
            argsRef = new MouseEventArgs(e.Button, e.Clicks, e.X + this.overlayPane[0].Location.X, e.Y + this.overlayPane[0].Location.Y, e.Delta);
          }
          if (pane == this.overlayPane[1])
          {
            // Use right yIndex value
            argsRef = new MouseEventArgs(e.Button, e.Clicks, e.X + this.overlayPane[1].Location.X, e.Y + this.overlayPane[1].Location.Y, e.Delta);
          }
          if (argsRef != null)
          {
            OnMouseUp(argsRef);
          }
        }
      }

      /// <summary>
      /// The three mouse overrides only pass through to the base class and are points for derived
      /// classes to extend.
      /// </summary>
      protected override void OnMouseDown(MouseEventArgs e)
      {
        base.OnMouseDown(e);
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {

        base.OnMouseMove(e);
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {

        base.OnMouseUp(e);
      }



      /// <summary>
      /// Lets another control's KeyDown be handled as if the key had been pressed here; no
      /// translation is done.
      /// </summary>
      public void DoKeyDown(object sender, KeyEventArgs e)
      {
        this.OnKeyDown(e);
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
        // Modifiers are read from the live keyboard state through Control.ModifierKeys, not from
        // e.Modifiers.
        bool bCtrl = ((Control.ModifierKeys & Keys.Control) == Keys.Control);
        bool bShift = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift);
        bool bAlt = ((Control.ModifierKeys & Keys.Alt) == Keys.Alt);
        switch (e.KeyCode)
        {
          case Keys.Left:
            // Ctrl, or Alt while in Sideband mode, moves all cursors together; Alt alone moves the
            // reference cursor; no Ctrl or Alt moves the active cursor. Shift asks for fine steps,
            // so Alt+Shift+Right in Single mode calls BumpReferenceCursor(true, true).
            if (bCtrl || (bAlt && this.modeCursors == PlotCursorMode.Sideband))
            {
              this.BumpAllCursors(false, bShift);
            }
            else if (bAlt && !bCtrl)
            {
              this.BumpReferenceCursor(false, bShift);
            }
            else if (!bAlt && !bCtrl)
            {
              this.BumpActiveCursor(false, bShift);
            }
            break;
          case Keys.Right:
            if (bCtrl || (bAlt && this.modeCursors == PlotCursorMode.Sideband))
            {
              this.BumpAllCursors(true, bShift);
            }
            else if (bAlt && !bCtrl)
            {
              this.BumpReferenceCursor(true, bShift);
            }
            else if (!bAlt && !bCtrl)
            {
              this.BumpActiveCursor(true, bShift);
            }
            break;
          case Keys.Up:
            // Up and Down act only with no modifier or with Alt alone; adding Shift or Ctrl makes
            // them do nothing. Up passes false, Down passes true.
            if (bAlt && !bShift && !bCtrl)
            {
              this.BumpReferenceTrace(false);
            }
            else if (!bAlt && !bShift && !bCtrl)
            {
              this.BumpTrace(false);
            }
            break;
          case Keys.Down:
            if (bAlt && !bShift && !bCtrl)
            {
              this.BumpReferenceTrace(true);
            }
            else if (!bAlt && !bShift && !bCtrl)
            {
              this.BumpTrace(true);
            }
            break;
        }
        // The base call still runs, so KeyDown subscribers see every key, including arrows already
        // handled above.
        base.OnKeyDown(e);
      }


      /// <summary>
      /// This method by-passes normal processing for certain keys we wish to handle as input (such as arrow keys).
      /// </summary>
      protected override bool IsInputKey(Keys keyData)
      {
        // Returning true makes arrow keys arrive at OnKeyDown as input instead of being used by
        // the form for focus navigation.
        if ((keyData & Keys.Left) == Keys.Left || (keyData & Keys.Right) == Keys.Right ||
          (keyData & Keys.Up) == Keys.Up || (keyData & Keys.Down) == Keys.Down)
        {
          return true;
        }
        return base.IsInputKey(keyData);
      }


      protected override void OnLayout(LayoutEventArgs e)
      {
        // Nothing plot-specific is laid out until bInitialized is set; before that only base
        // layout runs.
        if (this.bInitialized)
        {
          // In Off and External modes the cursor display is not positioned by this control.
          if (this.cursorDisplayMode != PlotCursorDisplayMode.Off && this.cursorDisplayMode != PlotCursorDisplayMode.External &&
            this.cursorDisplay != null)
          {
            // Adjust the size and layout parameters of the child control as needed.
            RectangleF r = this.cursorDisplay.Bounds;
            if (cursorDisplayMode == PlotCursorDisplayMode.Right)
            {
              // Move to the right edge
              r.Offset(this.Width - this.rightOverlayWidth - r.Width - r.Left, -r.Top);
              // Adapt the size
              r.Height = this.Height;
              r.Width = this.cursorDisplay.MinimumWidth;
            }
            else // assume PlotCursorDisplayMode.Bottom
            {
              // Move to the bottom edge
              r.Offset(this.leftOverlayWidth - r.Left, -r.Top);
              // Adapt the size
              r.Height = this.cursorDisplay.MinimumHeight;
              r.Width = this.Width - this.leftOverlayWidth - this.rightOverlayWidth;
            }
            // Update the bounds
            this.cursorDisplay.Bounds = Rectangle.Round(r);
          }

          // With data present the plot is redrawn for a layout change; with no data sets it is
          // reset instead.
          if (this.dataSetList.Count > 0)
          {
            this.RefreshDisplay(LayoutChange.Layout);
          }
          else
          {
            this.ResetPlot();
          }
        }


        // Standard processing
        if (e != null)
        {
          base.OnLayout(e);
        }
      }

      /// <summary>
      /// Designer-style setup: sets the control name and applies resources stored under "$this"
      /// inside a suspended layout.
      /// </summary>
      private void InitializeComponent()
      {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuavirexPlot));
        this.SuspendLayout();
        // 
        // QuavirexPlot
        // 
        this.Name = "QuavirexPlot";
        resources.ApplyResources(this, "$this");
        this.ResumeLayout(false);

      }
      #endregion

      #region Operations and Accessors
      /// <summary>
      /// LimitPlotPoints tells the plot object to restrict the visible points to a narrower sub-set of the points
      /// available. If true, indicates the specified visible range was different than a previous setting and therefore
      /// caused the plot contents to change and be redrawn.
      /// </summary>
      /// <param name="iSet"></param>
      /// <param name="iFirst"></param>
      /// <param name="iLast"></param>
      /// <returns></returns>
      public bool LimitPlotPoints(int iSet, int iFirst, int iLast)
      {
        // The index must name an existing data set; anything else throws an ArgumentException
        // naming iSet.
        if (iSet < 0 || iSet >= this.dataSetList.Count)
        {
          throw new ArgumentException("Invalid data set index specified.", "iSet");
        }
        // SetValidPoints reports whether the visible range changed; only then are the cached plot
        // image and cursors refreshed. The background is kept.
        bool bChange = this.dataSetList[iSet].data.SetValidPoints(iFirst, iLast);
        if (bChange)
        {
          this.RefreshData();
        }
        return bChange;
      }


      /// <summary>
      /// Calls nest as a counter; only EndUpdate acts on it here.
      /// </summary>
      public virtual void BeginUpdate()
      {
        ++this.inUpdate;
      }

      public virtual void EndUpdate()
      {

        // ResetPlot runs each time the counter reaches zero or below. Begin, Begin, End leaves 1
        // with no reset; a further End gives 0 and resets; an extra End goes to -1, resets again
        // and clamps back to 0.
        --this.inUpdate;
        if (this.inUpdate <= 0)
        {
          this.ResetPlot();
          if (this.inUpdate < 0)
          {
            this.inUpdate = 0;
          }
        }
      }

      public void RefreshDisplay(LayoutChange reason)
      {
        // Passes PlotAxis.Unknown as the hint.
        RefreshDisplay(reason, PlotAxis.Unknown);
      }

      public virtual void RefreshDisplay(LayoutChange reason, object hint)
      {
        // Spins, yielding the thread with Sleep(0), until paintActive.Flag clears, so the cached
        // bitmaps are not disposed during a paint.
        while (this.paintActive.Flag)
        {
          Thread.Sleep(0);
        }
        // Prevent losing track of the most significant change type...
        if (reason != LayoutChange.Unknown)
        {
          // Reasons accumulate as OR-ed flags until consumed elsewhere. The hint is unboxed to
          // PlotAxis, so it must be a boxed PlotAxis whenever reason is not Unknown. Unknown
          // neither adds a flag nor overwrites the axis.
          this.layoutChanges |= reason;
          this.layoutChangeAxis = (PlotAxis)hint;
        }
        // Layout is recalculated before overlays are positioned, so the overlays use the new
        // geometry.
        RecalcLayout();
        if (this.ovlyPlotList.Count > 0)
        {
          PositionOverlays();
        }

        lock (this.bmpBackground)
        {
          // Always recreate the background
          if (this.bmpBackground.image != null)
          {
            // The field is cleared before the image is disposed, so code that locks the holder
            // never finds a disposed image in it.
            Image tmp = (Image)this.bmpBackground.image;
            this.bmpBackground.image = null;
            if (tmp != null)
            {
              tmp.Dispose();
            }
          }
        }

        // Continues with the off-screen bitmap, invalidation and cursor update.
        RefreshData();
      }

      protected void RefreshData()
      {
        // Same wait as in RefreshDisplay, because the off-screen bitmap is about to be disposed.
        while (this.paintActive.Flag)
        {
          Thread.Sleep(0);
        }
        lock (this.bmpOffScreen)
        {
          if (this.bmpOffScreen.image != null)
          {
            Image tmp = (Image)this.bmpOffScreen.image;
            this.bmpOffScreen.image = null;
            tmp.Dispose();
          }
        }
        // Invalidation is followed by AdjustRPM and then UpdateCursors, in that order.
        this.Invalidate();
        this.AdjustRPM();
        this.UpdateCursors();
      }

      /// <summary>
      /// Drops the background like RefreshDisplay but skips RecalcLayout, overlay positioning and
      /// the layout-change flags; the paint wait happens only later, inside RefreshData.
      /// </summary>
      public void RefreshBackgroundBands()
      {
        lock (this.bmpBackground)
        {
          if (this.bmpBackground.image != null)
          {
            Image tmp = (Image)this.bmpBackground.image;
            this.bmpBackground.image = null;
            if (tmp != null)
            {
              tmp.Dispose();
            }
          }
        }
        RefreshData();
      }


      /// <summary>
      /// Both refreshes only invalidate; no cached bitmap is dropped, so a repaint can reuse the
      /// background and plot images.
      /// </summary>
      public void RefreshActiveOverlays()
      {
        this.Invalidate();
      }

      public void RefreshAnnotations()
      {
        this.Invalidate();
      }


      /// <summary>
      /// Within the entire plot, this method finds the data set containing the closest data point to the input point.
      /// The closest data point is determined by the shortest distance between the center of the data set's frame and
      /// the input point. This is not simply closest curve matter, because a single point may exist, possible distant
      /// from other points.
      /// </summary>
      /// <param name="point"></param>
      protected int NearestDataSet(PointF p)
      {
        // Returns 0 both when set 0 wins and when no frame holds the point, including an empty
        // list, so a caller cannot tell those cases apart.
        int iCurveIndex = 0;
        double fCurDist = -1.0;
        for (int indexY = 0; indexY < this.dataSetList.Count; indexY++)
        {
          DataSet ds = this.dataSetList[indexY];
          // Only frames that contain p compete; the winner has its centre closest to p. Frames
          // centred at (100,100) and (100,300) around p (100,180) give 80 and 120, so the first
          // wins; ties keep the earlier set.
          if (!ds.frame.IsEmpty && ds.frame.Contains(p.X, p.Y))
          {
            // Find distance from center of plot
            double dx = (ds.frame.Left + ds.frame.Right) / 2.0 - p.X;
            double dy = (ds.frame.Top + ds.frame.Bottom) / 2.0 - p.Y;
            double dist = Math.Sqrt(dx * dx + dy * dy);
            if (fCurDist < 0 || (dist < fCurDist))
            {
              fCurDist = dist;
              iCurveIndex = indexY;
            }
          }
        }
        return iCurveIndex;
      }
      /// <summary>
      /// Search all data points in all data sets or from the data set specified and find the closest point to the input.
      /// </summary>
      /// <param name="p"></param>
      /// <param name="iS"></param>
      /// <param name="iP"></param>
      protected void NearestDataPoint(PointF p, ref int iS, out int iP)
      {
        // A non-negative iS limits the search to that set and must be a valid index; a negative iS
        // searches every set. iS is changed only when a point is found.
        iP = -1;
        int indexM;
        int indexY;
        if (iS >= 0)
        {
          indexM = iS;
          indexY = iS;
        }
        else
        {
          indexM = 0;
          indexY = this.dataSetList.Count - 1;
        }
        int iSet = -1;
        int iPt = -1;
        // DropToPoint picks, in each set, the visible point with the smallest horizontal gap, then
        // compares sets by the true distance to those points. For p (50,10), A's pick (48,100) is
        // about 90 away and B's pick (45,12) about 5.4, so B wins.
        if (cursorSnapMode == PlotCursorSnapMode.DropToPoint)
        {
          // Distance of the closest curve
          double cur = -1.0;
          int ic = -1;
          int ip = -1;
          for (int i = indexM; i <= indexY; i++)
          {
            // Find nearest point on the curve
            double pdx = -1.0;
            double pdy = -1.0;
            DataSet ds = this.dataSetList[i];
            if (ds.pointsList != null && ds.nPointsList > 0 && ds.firstVisPt >= 0 && ds.lastVisPt >= 0)
            {
              for (int ik = ds.firstVisPt; ik <= ds.lastVisPt; ik++)
              {
                double dx = Math.Abs(p.X - ds.pointsList[ik].X);
                if (pdx < 0.0 || dx < pdx)
                {
                  // pointsCref maps a screen-point index to its data-point index, so iP names a
                  // data point, not a slot in pointsList.
                  ip = ds.pointsCref[ik];
                  ic = i;
                  pdx = dx;
                  // Compute the distance to this point:
                  PointF pp = ds.pointsList[ik];
                  double dX = p.X - pp.X;
                  double dY = p.Y - pp.Y;
                  pdy = Math.Sqrt(dX * dX + dY * dY);
                }
              }
            }
            // pdy stays -1 for a set with no visible points, so such a set never competes.
            if (pdy >= 0.0)
            {
              if (cur < 0.0 || pdy < cur)
              {
                iPt = ip;
                iSet = ic;
                cur = pdy;
              }
            }
          }
          // else iSet and iPt are left as NIL indexes.
        }
        else
        {
          // Distance of the closest data point
          double cur = -1.0;
          // Without DropToPoint, every visible point of every searched set competes by
          // straight-line distance; strict less-than keeps the first of equal candidates.
          for (int indexC = indexM; indexC <= indexY; indexC++)
          {
            // Find nearest point on the curve
            DataSet ds = this.dataSetList[indexC];
            if (ds.pointsList != null && ds.nPointsList > 0 && ds.firstVisPt >= 0 && ds.lastVisPt >= 0)
            {
              for (int indexP = ds.firstVisPt; indexP <= ds.lastVisPt; indexP++)
              {
                double dX = p.X - ds.pointsList[indexP].X;
                double dY = p.Y - ds.pointsList[indexP].Y;
                double dist = Math.Sqrt(dX * dX + dY * dY);
                if (cur < 0.0 || dist < cur)
                {
                  iPt = ds.pointsCref[indexP];
                  iSet = indexC;
                  cur = dist;
                }
              }
            }
          }
        }
        // If nothing was found, iP stays -1 and iS keeps its input value.
        if (iPt >= 0)
        {
          iP = iPt;
          iS = iSet;
        }
      }
      protected void NearestDataPoint(PointF p, ref int iS, out int iP, out object oX, out object oY, out object oZ)
      {
        // After the search the data coordinates of the found point are fetched; when the data has
        // fewer than three dimensions and extraCoord is set, that value is reported as Z.
        NearestDataPoint(p, ref iS, out iP);
        if (iP >= 0)
        {
          DataSet ds = this.dataSetList[iS];
          ds.data.GetPoint(iP, out oX, out oY, out oZ);
          if (ds.data.Dimensions < 3 && ds.extraCoord != null)
          {
            oZ = ds.extraCoord;
          }
        }
        else
        {
          oX = null;
          oY = null;
          oZ = null;
        }
      }


      /// <summary>
      /// Search all data points in all data sets or from the data set specified and find the closest point to the input
      /// horizontal coordinate.
      /// 
      /// NOTE: This function should _ONLY_ be used when the horizontal axis has been labled ordinal, since it measures
      /// only horizontal distance to the data points.
      /// </summary>
      /// <param name="p"></param>
      /// <param name="iS"></param>
      /// <param name="iP"></param>
      protected void HorzDataPoint(float x, ref int iS, out int iP)
      {
        // Same scope rules for iS as NearestDataPoint, but only horizontal distance counts, so a
        // point far above or below can win. Ties keep the first set and point.
        iP = -1;
        int indexM;
        int indexY;
        if (iS >= 0)
        {
          indexM = iS;
          indexY = iS;
        }
        else
        {
          indexM = 0;
          indexY = this.dataSetList.Count - 1;
        }
        int iSet = -1;
        int iPt = -1;
        // Horizontal distance of the closest curve
        double cur = -1.0;
        for (int i = indexM; i <= indexY; i++)
        {
          // Find nearest point on the curve
          DataSet ds = this.dataSetList[i];
          // As in NearestDataPoint, visibility bounds are checked for being non-negative
          // here.
          if (ds.pointsList != null && ds.nPointsList > 0 && ds.firstVisPt >= 0 && ds.lastVisPt >= 0)
          {
            for (int ik = ds.firstVisPt; ik <= ds.lastVisPt; ik++)
            {
              double dx = Math.Abs(x - ds.pointsList[ik].X);
              if (cur < 0.0 || dx < cur)
              {
                iPt = ds.pointsCref[ik];
                iSet = i;
                cur = dx;
              }
            }
          }
        }
        if (iPt >= 0)
        {
          iP = iPt;
          iS = iSet;
        }
      }
      protected void HorzDataPoint(float x, ref int iS, out int iP, out object oX, out object oY, out object oZ)
      {
        // Adds coordinate lookup to the horizontal search, with the same extraCoord substitution
        // for Z.
        HorzDataPoint(x, ref iS, out iP);
        if (iP >= 0)
        {
          DataSet ds = this.dataSetList[iS];
          ds.data.GetPoint(iP, out oX, out oY, out oZ);
          if (ds.data.Dimensions < 3 && ds.extraCoord != null)
          {
            oZ = ds.extraCoord;
          }
        }
        else
        {
          oX = null;
          oY = null;
          oZ = null;
        }
      }


      /// <summary>
      /// Scans every screen point in pointsList, not just the visible range. The first set that
      /// matches returns at once, even if a later set is closer. iS changes only on success.
      /// </summary>
      public bool InterpolatePoint(PointF p, ref int iS, out int iP1, out int iP2, out float fract)
      {
        iP1 = -1;
        iP2 = -1;
        fract = 0;
        int indexM;
        int indexY;
        if (iS >= 0)
        {
          indexM = iS;
          indexY = iS;
        }
        else
        {
          indexM = 0;
          indexY = this.dataSetList.Count - 1;
        }
        for (int indexC = indexM; indexC <= indexY; indexC++)
        {
          // Find the curve segment containing the horizontal coordinate
          DataSet ds = this.dataSetList[indexC];
          if (ds.pointsList != null && ds.nPointsList > 0)
          {
            // A point within fPtSnapRadius horizontally is taken exactly: iP2 stays -1 and fract
            // 0.
            if (Math.Abs(p.X - ds.pointsList[0].X) < fPtSnapRadius)
            {
              iS = indexC;
              iP1 = ds.pointsCref[0];
              return true;
            }
            for (int ik = 1; ik < ds.nPointsList; ik++)
            {
              if (Math.Abs((p.X - ds.pointsList[ik].X)) < fPtSnapRadius)
              {
                iS = indexC;
                iP1 = ds.pointsCref[ik];
                return true;
              }
              // Otherwise the segment with left X <= p.X < right X is taken, so X must ascend for
              // a match. With X 100 and 120 and p.X 105, fract is 0.25. Points left of the first
              // or right of the last, beyond the snap radius, give false.
              if (p.X >= ds.pointsList[ik - 1].X && p.X < ds.pointsList[ik].X)
              {
                iS = indexC;
                iP1 = ds.pointsCref[ik - 1];
                iP2 = ds.pointsCref[ik];
                // Each point is tested for snapping before its segment, so being near the right
                // end of a segment snaps to that point instead of interpolating.
                fract = (float)(p.X - ds.pointsList[ik - 1].X) / (float)(ds.pointsList[ik].X - ds.pointsList[ik - 1].X);
                return true;
              }
            }
          }
        }
        return false;
      }
      protected bool InterpolatePoint(PointF p, ref int iS, out int iP1, out int iP2, out float fract, out object oX,
        out object oY, out object oZ)
      {
        // On success the values come from the data's own Interpolate, with Z replaced by
        // extraCoord for data of fewer than three dimensions.
        bool bSuccess = InterpolatePoint(p, ref iS, out iP1, out iP2, out fract);
        if (bSuccess)
        {
          DataSet ds = this.dataSetList[iS];
          ds.data.Interpolate(iP1, iP2, fract, out oX, out oY, out oZ);
          if (ds.data.Dimensions < 3 && ds.extraCoord != null)
          {
            oZ = ds.extraCoord;
          }
        }
        else
        {
          oX = null;
          oY = null;
          oZ = null;
        }
        return bSuccess;
      }


      /// <summary>
      /// Given a point on the closest curve, determines the cursor values of the point, possibly by interpolation
      /// between two known lookup values.
      /// </summary>
      /// <param name="p"></param>
      /// <param name="iP1"></param>
      /// <param name="iP2"></param>
      /// <param name="fract"></param>
      /// <returns>Returns whether a valid point was found near the input point.</returns>
      protected virtual bool LocateCursor(PointF p, ref int iS, out int iP1, out int iP2, out float fract, out object oX,
        out object oY, out object oZ)
      {
        // All outputs are cleared first, so a failed search returns -1 indexes, zero fraction and
        // null values.
        bool bFound = false;
        iP1 = -1;
        iP2 = -1;
        fract = 0;
        oX = null;
        oY = null;
        oZ = null;
        // Snapping searches for the nearest point, leaving iP2 at -1; otherwise the position is
        // interpolated along a segment.
        if (this.bCursorSnap)
        {
          this.NearestDataPoint(p, ref iS, out iP1, out oX, out oY, out oZ);
          if (iP1 >= 0)
          {
            bFound = true;
          }
        }
        else
        {
          bFound = InterpolatePoint(p, ref iS, out iP1, out iP2, out fract, out oX, out oY, out oZ);
        }
        return bFound;
      }

      /// <summary>
      /// True when any cursor exists, active or reference.
      /// </summary>
      public bool CursorsDisplayed { get { return this.cursorsList.Count > 0; } }

      /// <summary>
      /// Active means a cursor whose Reference is null.
      /// </summary>
      public bool ActiveCursorDisplayed
      {
        get
        {
          if (cursorsList.Count <= 0) return false;
          for (int i = 0; i < cursorsList.Count; i++)
          {
            if (((Cursor)this.cursorsList[i]).Reference == null)
            {
              return true;
            }
          }
          return false;
        }
      }

      /// <summary>
      /// Reference means a cursor with a non-null Reference.
      /// </summary>
      public bool ReferenceCursorDisplayed
      {
        get
        {
          if (cursorsList.Count <= 0) return false;
          for (int i = 0; i < cursorsList.Count; i++)
          {
            if (((Cursor)this.cursorsList[i]).Reference != null)
            {
              return true;
            }
          }
          return false;
        }
      }



      public void ClearCursors()
      {
        // Refreshes the plot by default.
        ClearCursors(true);
      }

      public void ClearCursors(bool bRefresh)
      {
        // The list is emptied only while cursors are enabled, but notifications and the readout
        // update run in every mode; with cursors off the readout is simply cleared.
        if (this.modeCursors != PlotCursorMode.Off)
        {
          this.cursorsList.Clear();
        }
        NotifyCursorClear();
        // Measurement overlays get Point and Cursor updates with a null payload.
        NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Point | MeasurementOverlay.OverlayUpdates.Cursor, null);
        UpdateCursorDisplay();
        if (bRefresh)
        {
          RefreshCursors();
        }
      }

      /// <summary>
      /// Derived classes can narrow this; the base redraws the whole control.
      /// </summary>
      protected virtual void RefreshCursors()
      {
        this.Invalidate();
      }

      public void ClearActiveCursor()
      {
        if (this.modeCursors != PlotCursorMode.Off)
        {
          for (int i = 0; i < this.cursorsList.Count; i++)
          {
            // The i-- makes the loop look again at the entry that shifted into slot i, so every
            // active cursor is removed: [A, R, A] becomes [R].
            if (((Cursor)this.cursorsList[i]).Reference == null)
            {
              this.cursorsList.RemoveAt(i);
              i--;
            }
          }
          NotifyCursorClear();
        }
        UpdateCursorDisplay();
        this.RefreshCursors();
      }

      public void ClearReferenceCursor()
      {
        if (this.modeCursors != PlotCursorMode.Off)
        {
          for (int i = 0; i < this.cursorsList.Count; i++)
          {
            // Same removal pattern as ClearActiveCursor, this time for cursors with a Reference.
            if (((Cursor)this.cursorsList[i]).Reference != null)
            {
              this.cursorsList.RemoveAt(i);
              i--;
            }
          }
          NotifyCursorClear();
        }
        UpdateCursorDisplay();
        this.RefreshCursors();
      }


      /// <summary>
      /// Modifies the supplied point and fractional values, first by adjusting the fractional portion of the coordinate
      /// (in tenths) and then adjusting the initial point if the fraction needs to be updated. If the final location has
      /// been stepped past one of the ends of the curve segment (first or last point), bound the location and stop
      /// cutting fractions.
      /// </summary>
      /// <param name="bIncrease"></param>
      /// <param name="iP1"></param>
      /// <param name="iP2"></param>
      /// <param name="fract"></param>
      protected void BumpMicrocursor(bool bIncrease, int iFirst, int iLast, ref int iP1, ref int iP2, ref float fract)
      {
        // The position is iP1 plus fract of the way to iP2; iP2 < 0 means exactly on iP1. Each
        // call moves one tenth, and rounding to four places cancels float drift so the checks for
        // exactly 1.0 and 0.0 can hit.
        if (bIncrease)
        {
          if (iP2 < 0)
          {
            // Starting on a point opens the segment to the next one: iP1 5 with no iP2 becomes 5
            // to 6 at 0.1.
            iP2 = iP1 + 1;
            fract = 0.0f;
          }
          fract += 0.1f;
          fract = (float)Math.Round(fract, 4);
          // Past 1.0, such as 0.95 + 0.1, the segment moves right and fract restarts at 0,
          // dropping the overshoot.
          if (fract > 1.0f)
          {
            // Step-up the initial point
            iP1 += 1;
            iP2 += 1;
            fract = 0.0f;
          }
          else if (fract == 1.0f)
          {
            // Consume last fractional step, use new leading point as location.
            iP1 += 1;
            iP2 = -1;
            fract = 0.0f;
          }
          // An open segment starting at iLast would leave the visible range: wrapping restarts at
          // the first segment and keeps fract; otherwise the cursor stays exactly on iLast.
          if (iP1 == iLast && iP2 >= 0) // too far right at right edge
          {
            if (this.wrapPoint)
            {
              iP1 = iFirst;
              iP2 = iP1 + 1;
            }
            else
            {
              iP2 = -1;
              fract = 0.0f;
            }
          }
        }
        else // decrease
        {
          // Starting on a point is treated as the end of the previous segment at 1.0, so after the
          // step iP1 5 becomes 4 to 5 at 0.9.
          if (iP2 < 0)
          {
            iP2 = iP1;
            iP1 = iP2 - 1;
            fract = 1.0f;
          }
          fract -= 0.1f;
          fract = (float)Math.Round(fract, 4);
          // Below zero the segment moves left and fract is shifted back into 0 to 1.
          if (fract < 0.0f)
          {
            iP1 -= 1;
            iP2 -= 1;
            fract += 1.0f;
          }
          else if (fract == 0.0f)
          {
            // Exactly zero means the cursor sits on iP1.
            iP2 = -1;
          }
          // Passing the first visible point wraps to the last segment with fract kept, or clamps
          // exactly onto iFirst.
          if (iP1 < iFirst) // Too far left at left edge
          {
            if (this.wrapPoint)
            {
              iP2 = iLast;
              iP1 = iLast - 1;
            }
            else
            {
              iP1 = iFirst;
              iP2 = -1;
              fract = 0.0f;
            }
          }
        }
      }




      public void BumpActiveCursor(bool bIncrease, bool bMicro)
      {
        // Nothing moves while cursors are off; otherwise only the first cursor with a null
        // Reference is moved.
        if (this.modeCursors == PlotCursorMode.Off)
        {
          return;
        }

        Cursor cElement = null;
        int iActive = -1;
        for (int i = 0; i < cursorsList.Count; i++)
        {
          cElement = (Cursor)cursorsList[i];
          if (cElement.Reference == null)
          {
            iActive = i;
            break;
          }
        }
        if (iActive < 0) return;

        object[] oV = new object[3];
        int iS, iP, iP2;
        float fract;
        cElement.GetIndexes(out iS, out iP, out iP2, out fract);
        // Stored indexes may be stale after the data changes; a missing set or an empty visible
        // range leaves the cursor where it is.
        if (iS < 0 || iS >= dataSetList.Count)
        {
          return;
        }
        DataSet ds = dataSetList[iS];
        int iFirst, iLast;
        VisiblePoints(iS, out iFirst, out iLast);
        if (iFirst < 0 || iLast < 0)
        {
          return;
        }

        bool bOK = false;
        // Whole-point steps are used when snapping is on and either micro cursors are disabled or
        // Shift was not held; without snapping every step is a tenth.
        if (bCursorSnap && (!bMicroCursor || !bMicro))
        {
          // From between points, stepping left starts at iP2, so a cursor between 5 and 6 goes to
          // 5 on Left and to 6 on Right.
          if (!bIncrease && iP2 >= 0) iP = iP2;
          if (bIncrease)
          {
            iP++;
            // Beyond either end of the visible range the cursor wraps to the other end or stays at
            // the edge, as wrapPoint says.
            if (iP > iLast)
            {
              if (wrapPoint)
              {
                iP = iFirst;
              }
              else
              {
                iP = iLast;
              }
            }
          }
          else
          {
            iP--;
            if (iP < iFirst)
            {
              if (wrapPoint)
              {
                iP = iLast;
              }
              else
              {
                iP = iFirst;
              }
            }
          }
          ds.data.GetPoint(iP, out oV[0], out oV[1], out oV[2]);
          // A whole-point step always leaves the cursor on a point, with no second index and no
          // fraction.
          iP2 = -1;
          fract = 0.0f;
          bOK = true;
        }
        else
        {
          BumpMicrocursor(bIncrease, iFirst, iLast, ref iP, ref iP2, ref fract);
          // If Interpolate fails, the cursor keeps its old values and no notifications are sent.
          bOK = ds.data.Interpolate(iP, iP2, fract, out oV[0], out oV[1], out oV[2]);
        }

        if (bOK)
        {
          cElement.SetValues(oV[0], oV[1], oV[2], iS, iP, iP2, fract);
          UpdateCursorDisplay();
          NotifyCursorMove(iS, iP, iP2, fract, oV[0], oV[1], oV[2], true);
          // Resting exactly on a point reports a point selection; a position between points
          // reports a deselection.
          if (iP2 < 0)
          {
            NotifyPointSelection(iS, iP, oV[0], oV[1], oV[2], true);
          }
          else
          {
            NotifyPointDeselection();
          }
        }
        // The plot is redrawn even when the move failed.
        RefreshCursors();
      }


      protected virtual void NotifyCursorClear()
      {
        // CursorClear is raised with this control as its only argument, and only when a handler is
        // attached.
        if(this.CursorClear != null)
        {
          CursorClear(this);
        }
      }
      #endregion
      #endregion
  }
}
