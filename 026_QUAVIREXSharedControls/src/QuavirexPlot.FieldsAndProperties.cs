using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;           // Provides Description attribute
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using QUAVIREX.Shared.Controls.Properties;
using System.ComponentModel.Design;

namespace QUAVIREX.Shared.Controls {
  /// <summary>
  /// Base class for various plot types.
  /// </summary>
  public abstract partial class QuavirexPlot : UserControl, ISupportInitialize, IDrawable, IOverlayable, IOpacity {
    protected List<DataSet> dataSetList = new List<DataSet>();
    protected int plotDimensions = 2;

    // Default plot options:
    protected TraceAttributes[] defaultTraceAttrib = new TraceAttributes[] {
      new TraceAttributes(Color.Red, Color.Black, Color.Pink,
        TraceAttributes.LineStyle.PointToPoint, false,
        TraceAttributes.FillStyle.None, 15),
      new TraceAttributes(Color.DarkOrange, Color.Black, Color.Orange,
        TraceAttributes.LineStyle.PointToPoint, false,
        TraceAttributes.FillStyle.None, 15),
      new TraceAttributes(Color.DarkGoldenrod, Color.Black, Color.Yellow,
        TraceAttributes.LineStyle.PointToPoint, false,
        TraceAttributes.FillStyle.None, 15),
      new TraceAttributes(Color.Green, Color.Black, Color.LightGreen,
        TraceAttributes.LineStyle.PointToPoint, false,
        TraceAttributes.FillStyle.None, 15),
      new TraceAttributes(Color.Blue, Color.Black, Color.LightBlue,
        TraceAttributes.LineStyle.PointToPoint, false,
        TraceAttributes.FillStyle.None, 15),
      new TraceAttributes(Color.Purple, Color.Black, Color.MediumPurple,
        TraceAttributes.LineStyle.PointToPoint, false,
        TraceAttributes.FillStyle.None, 15),
    };

    /// <summary>
    /// The color of the line connecting data points
    /// </summary>
    [Description("The color of the line connecting data points")]
    [Category("Appearance")]
    public Color LineColor {
      // The single-trace properties edit only trace attribute 0. Traces 1..5 keep their own
      // palette colors and shapes.
      set {
        defaultTraceAttrib[0].LineColor = value;
        RefreshTraceAttrib(0);
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].LineColor);
      }
    }

    public int LineWidth {
      set {
        // Negative widths are ignored with no refresh. Zero is accepted.
        if (value >= 0) {
          _lineWidth = value;
          RefreshData();
        }
      }
      get { return (_lineWidth); }
    }

    /// <summary>
    /// The color of displayed data points
    /// </summary>
    [Description("The color of displayed data points")]
    [Category("Appearance")]
    public Color PointColor {
      set {
        defaultTraceAttrib[0].PointColor = value;
        RefreshTraceAttrib(0);
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].PointColor);
      }
    }

    /// <summary>
    /// The shape of displayed data points
    /// </summary>
    [Description("The shape of displayed data points")]
    [Category("Appearance")]
    public TraceAttributes.PointShapeType PointShape {
      set {
        defaultTraceAttrib[0].PointShape = value;
        RefreshTraceAttrib(0);
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].PointShape);
      }
    }

    /// <summary>
    /// The width of the pen used to display data points
    /// </summary>
    [Description("The width of the pen used to display data points")]
    [Category("Appearance")]
    public int PointPenWidth {
      set {
        defaultTraceAttrib[0].PointPenWidth = value;
        RefreshTraceAttrib(0);
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].PointPenWidth);
      }
    }

    /// <summary>
    /// The size of displayed data points
    /// </summary>
    [Description("The size of displayed data points")]
    [Category("Appearance")]
    public int PointSize {
      set {
        defaultTraceAttrib[0].PointSize = value;
        RefreshTraceAttrib(0);
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].PointSize);
      }
    }

    /// <summary>
    /// The secondary size of displayed data points
    /// </summary>
    [Description("The secondary size of displayed data points")]
    [Category("Appearance")]
    public int PointSize2 {
      set {
        defaultTraceAttrib[0].PointSize2 = value;
        RefreshTraceAttrib(0);
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].PointSize2);
      }
    }

    /// <summary>
    /// Enable filling of displayed data points
    /// </summary>
    [Description("Enable filling of displayed data points")]
    [Category("Appearance")]
    public bool PointFill {
      set {
        defaultTraceAttrib[0].PointFill = value;
        RefreshTraceAttrib(0);
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].PointFill);
      }
    }

    /// <summary>
    /// The color of filled areas/bars of displayed data points
    /// </summary>
    [Description("The color of filled areas/bars of displayed data points")]
    [Category("Appearance")]
    public Color FillColor {
      set {
        defaultTraceAttrib[0].FillColor = value;
        RefreshTraceAttrib(0);
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].FillColor);
      }
    }

    /// <summary>
    /// Line drawing mode of data points on plot
    /// </summary>
    [Description("Line drawing mode of data points on plot")]
    [Category("Appearance")]
    public TraceAttributes.LineStyle PlotLineMode {
      set {
        // The plot-wide properties apply to all six default trace attributes, but the getter
        // reports only trace 0.
        for (int i = 0; i < defaultTraceAttrib.Length; i++) {
          defaultTraceAttrib[i].LineMode = value;
          RefreshTraceAttrib(i);
        }
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].LineMode);
      }
    }

    /// <summary>
    /// Fill mode for areas/bars of data points on plot
    /// </summary>
    [Description("Fill mode for areas/bars of data points on plot")]
    [Category("Appearance")]
    public TraceAttributes.FillStyle PlotFillMode {
      set {
        for (int i = 0; i < defaultTraceAttrib.Length; i++) {
          defaultTraceAttrib[i].FillMode = value;
          RefreshTraceAttrib(i);
        }
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].FillMode);
      }
    }

    /// <summary>
    /// Draw data points on plot
    /// </summary>
    [Description("Draw data points on plot")]
    [Category("Appearance")]
    public bool ShowDataPoints {
      set {
        for (int i = 0; i < defaultTraceAttrib.Length; i++) {
          defaultTraceAttrib[i].ShowPoints = value;
          RefreshTraceAttrib(i);
        }
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].ShowPoints);
      }
    }

    /// <summary>
    /// Draw lines between data points on plot
    /// </summary>
    [Description("Draw lines between data points on plot")]
    [Category("Appearance")]
    public bool ShowDataLines {
      set {
        for (int i = 0; i < defaultTraceAttrib.Length; i++) {
          // Turning lines on always restores PointToPoint, so any other line mode set earlier
          // through PlotLineMode is lost.
          if (value)
            defaultTraceAttrib[i].LineMode = TraceAttributes.LineStyle.PointToPoint;
          else
            defaultTraceAttrib[i].LineMode = TraceAttributes.LineStyle.None;
          RefreshTraceAttrib(i);
        }
        RefreshData();
      }
      get {
        // Any LineMode other than None counts as showing lines.
        return (defaultTraceAttrib[0].LineMode == TraceAttributes.LineStyle.None ? false : true);
      }
    }

    /// <summary>
    /// Plot traces with the oldest last.
    /// </summary>
    [Description("Plot traces with the oldest last.")]
    [Category("Appearance")]
    [DefaultValue(false)]
    public bool ReverseTraces {
      get { return (reverseTraces); }
      set {
        // Setting the same value skips the reorder and the layout refresh.
        if (reverseTraces != value) {
          reverseTraces = value;
          OrderTraces();
          RefreshDisplay(LayoutChange.Layout);
        }
      }
    }

    /// <summary>
    /// Width of bars of data points on plot
    /// </summary>
    [Description("Width of bars of data points on plot")]
    [Category("Appearance")]
    public int PlotBarWidth {
      set {
        for (int i = 0; i < defaultTraceAttrib.Length; i++) {
          defaultTraceAttrib[i].BarWidth = value;
          RefreshTraceAttrib(i);
        }
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].BarWidth);
      }
    }

    /// <summary>
    /// Coloring mode for areas/bars of data points on plot
    /// </summary>
    [Description("Coloring mode for areas/bars of data points on plot")]
    [Category("Appearance")]
    public TraceAttributes.ColorStyle PlotColorMode {
      set {
        for (int i = 0; i < defaultTraceAttrib.Length; i++) {
          defaultTraceAttrib[i].ColorMode = value;
          RefreshTraceAttrib(i);
        }
        RefreshData();
      }
      get {
        return (defaultTraceAttrib[0].ColorMode);
      }
    }

    public ColorTable PlotColorTable {
      get { return (colorTable); }
      // Cached band brushes and rectangles were built from the previous table. They are cleared so
      // every trace rebuilds them from the new table on the next paint.
      set {
        colorTable = value;
        for (int i = 0; i < dataSetList.Count; i++) {
          DataSet ds = dataSetList[i];
          ds.trace.ClearBandBrushes();
          ds.trace.bandRects.Clear();
        }
        RefreshDisplay(LayoutChange.None);
      }
    }

    /// <summary>
    /// The color of active and reference cursors.
    /// </summary>
    [Description("The color of active and reference cursors.")]
    [Category("Appearance")]
    public Color CursorColor {
      set {
        colCursor = value;
        RefreshData();
      }
      get { return (colCursor); }
    }

    public int CursorLineWidth {
      set {
        // Negative widths are ignored, but the display is still refreshed.
        if (value >= 0)
          _lineWidthCursor = value;
        RefreshData();
      }
      get { return (_lineWidthCursor); }
    }

    /// <summary>
    /// Mouse right button area zoom mode.
    /// </summary>
    [Description("Mouse right button area zoom mode.")]
    [Category("Plot")]
    public AreaZoomMode AreaZoom {
      // Off and All are rejected explicitly. A mode outside allowedAreaZoom is dropped silently,
      // leaving the current mode unchanged.
      set {
        if (value == AreaZoomMode.Off || value == AreaZoomMode.All)
          throw new ArgumentException("Invalid area zoom mode specified.", "value");
        // A mode counts as allowed if it shares any flag bit with allowedAreaZoom.
        if ((value & allowedAreaZoom) != 0)
          areaZoom = value;
      }
      get { return (areaZoom); }
    }

    /// <summary>
    /// Area zoom modes allowed.
    /// </summary>
    [Description("Area zoom modes allowed.")]
    [Category("Plot")]
    public AreaZoomMode AllowedAreaZoom {
      get { return (allowedAreaZoom); }
    }

    public event AreaZoomRequestDelegate AreaZoomRequest;

    /// <summary>
    /// If true, signals AreaZoomRequest event when plot area zoom occurs.
    /// </summary>
    public bool AreaZoomEvents {
      get { return (areaZoomEvents); }
      set { areaZoomEvents = value; }
    }

    /// <summary>
    /// True if the user is currently dragging the mouse with the right button
    /// down doing a plot area zoom.
    /// </summary>
    public bool MouseZoomDragActive { get { return (mouseZoomDrag); } }

    /// <summary>
    /// True if the user is currently dragging a plot cursor.
    /// </summary>
    public bool CursorDragActive { get { return (bCursorDrag); } }

    /// <summary>
    /// True if the user is currently dragging an overlay marker.
    /// </summary>
    public bool OverlayDragActive { get { return (bOvlyDrag); } }

    /// <summary>
    /// True if the plot area is being dragged with any mouse button
    /// </summary>
    public bool DragActive { get { return (mouseZoomDrag | bCursorDrag | bOvlyDrag); } }

    /// <summary>
    /// The color of the axes.
    /// </summary>
    [Description("The color of the axes.")]
    [Category("Appearance")]
    public Color AxisColor {
      get { return (colAxes); }
      set {
        colAxes = value;
        RefreshDisplay(LayoutChange.None);
      }
    }

    /// <summary>
    /// The font used for axis tick marks
    /// </summary>
    [Description("The font used for axis tick marks")]
    [Category("Appearance")]
    public Font AxisTickFont {
      // The base font is kept as given. AdjustFontSizes derives the actual drawing fonts from it,
      // and since text size changes the axis margins, a layout refresh follows.
      set {
        fntAxisTickBase = value;
        AdjustFontSizes();
        RefreshDisplay(LayoutChange.Layout);
      }
      get { return (fntAxisTickBase); }
    }

    /// <summary>
    /// The font used for axis labels
    /// </summary>
    [Description("The font used for axis labels")]
    [Category("Appearance")]
    public Font AxisLabelFont {
      set {
        fntAxisLabelBase = value;
        AdjustFontSizes();
        RefreshDisplay(LayoutChange.Layout);
      }
      get { return (fntAxisLabelBase); }
    }

    /// <summary>
    /// Set the format for axis tick labels
    /// </summary>
    /// <param name="axisID">Plot axis to set</param>
    /// <param name="sFormat">format string to set</param>
    public void SetAxisTickFormat(PlotAxis axisID, string sFormat) {
      // The format is stored both here, so the getter can return it, and on the axis that draws
      // it. X, Y and Z map to indexes 0, 1 and 2.
      switch (axisID) {
      case PlotAxis.X:
        sAxisTickFormat[0] = sFormat;
        axis[0].TickFormat = sFormat;
        break;
      case PlotAxis.Y:
        sAxisTickFormat[1] = sFormat;
        axis[1].TickFormat = sFormat;
        break;
      case PlotAxis.Z:
        sAxisTickFormat[2] = sFormat;
        axis[2].TickFormat = sFormat;
        break;
      default:
        throw new ArgumentException("Invalid plot axis specified.", "axisID");
      }
      Invalidate();
    }

    /// <summary>
    /// Get the format for axis tick labels
    /// </summary>
    /// <param name="axisID">Plot axis to query</param>
    /// <param name="sFormat">format string from query</param>
    public void GetAxisTickFormat(PlotAxis axisID, out string sFormat) {
      switch (axisID) {
      case PlotAxis.X:
        sFormat = sAxisTickFormat[0];
        break;
      case PlotAxis.Y:
        sFormat = sAxisTickFormat[1];
        break;
      case PlotAxis.Z:
        sFormat = sAxisTickFormat[2];
        break;
      default:
        throw new ArgumentException("Invalid plot axis specified.", "axisID");
      }
    }

    /// <summary>
    /// The default font used for measurement overlays
    /// </summary>
    [Description("The default font used for measurement overlays")]
    [Category("Appearance")]
    public Font OverlayFont {
      set {
        overlayFontBase = value;
        AdjustFontSizes();
        RefreshDisplay(LayoutChange.Layout);
      }
      get { return (overlayFontBase); }
    }

#region Overlay

    private OverlayPane[] overlayPane = new OverlayPane[2];

    protected ArrayList ovlyPlotList = new ArrayList();

    /// <summary>
    /// The overlay plot is made a child of this control and disabled, so it takes no mouse input of
    /// its own. RemoveOverlayPlot undoes both. Adding the same control twice creates two entries.
    /// </summary>
    public void AddOverlayPlot(QuavirexPlot ovlyPlotCtl) {
      if (ovlyPlotCtl == null)
        throw new ArgumentNullException("ovlyPlotCtl", "Reference to QuavirexPlot required for AddOverlayPlot.");
      OverlayPlot ovly = new OverlayPlot(ovlyPlotCtl);
      // Setting Parent moves the control out of any former parent's Controls collection.
      ovlyPlotCtl.Parent = this;
      ovlyPlotCtl.Enabled = false;
      ovlyPlotList.Add(ovly);
    }

    /// <summary>
    /// An unknown name is ignored silently. The index overload throws instead.
    /// </summary>
    public void RemoveOverlayPlot(string strPlotName) {
      int i = GetOverlayPlotIndex(strPlotName);
      if (i >= 0)
        RemoveOverlayPlot(i);
    }

    public void RemoveOverlayPlot(int ovlyIndex) {
      if (ovlyIndex < 0 || ovlyIndex >= ovlyPlotList.Count)
        throw new ArgumentException("Invalid overlayed plot index specified.", "ovlyIndex");
      OverlayPlot ovly = (OverlayPlot)ovlyPlotList[ovlyIndex];
      // The order matters. Detaching first, then re-enabling, returns the control to a standalone,
      // input-receiving state before it leaves the list.
      ovly.pcOverlay.Parent = null;
      ovly.pcOverlay.Enabled = true;
      ovlyPlotList.RemoveAt(ovlyIndex);
    }

    /// <summary>
    /// Returns the first overlay whose control Name matches, so duplicate names hide the later
    /// entries. Returns -1 when there is no match.
    /// </summary>
    public int GetOverlayPlotIndex(string strPlotName) {
      for (int i = 0; i < ovlyPlotList.Count; i++) {
        OverlayPlot ovl = (OverlayPlot)ovlyPlotList[i];
        if (ovl.pcOverlay.Name == strPlotName)
          return i;
      }
      return -1;
    }

    public ContentAlignment GetOverlayAlignment(int ovlyIndex) {
      if (ovlyIndex < 0 || ovlyIndex >= ovlyPlotList.Count)
        throw new ArgumentException("Invalid overlayed plot index specified.", "ovlyIndex");
      OverlayPlot ovly = (OverlayPlot)ovlyPlotList[ovlyIndex];
      return (ovly.caOverlayAnchor);
    }

    public void SetOverlayAlignment(int ovlyIndex, ContentAlignment algnmt) {
      if (ovlyIndex < 0 || ovlyIndex >= ovlyPlotList.Count)
        throw new ArgumentException("Invalid overlayed plot index specified.", "ovlyIndex");
      OverlayPlot ovly = (OverlayPlot)ovlyPlotList[ovlyIndex];
      ovly.caOverlayAnchor = algnmt;
      PositionOverlay(ovly);
    }

    public bool GetOverlayOnData(int ovlyIndex) {
      if (ovlyIndex < 0 || ovlyIndex >= ovlyPlotList.Count)
        throw new ArgumentException("Invalid overlayed plot index specified.", "ovlyIndex");
      OverlayPlot ovly = (OverlayPlot)ovlyPlotList[ovlyIndex];
      return (ovly.bOverlayOnData);
    }

    public void SetOverlayOnData(int ovlyIndex, bool bOvOnDt) {
      if (ovlyIndex < 0 || ovlyIndex >= ovlyPlotList.Count)
        throw new ArgumentException("Invalid overlayed plot index specified.", "ovlyIndex");
      OverlayPlot ovly = (OverlayPlot)ovlyPlotList[ovlyIndex];
      ovly.bOverlayOnData = bOvOnDt;
      PositionOverlay(ovly);
    }

    /// <summary>
    /// iSet and the three coordinates are stored even when OverlayOnData is false. They take effect
    /// the next time data anchoring is enabled.
    /// </summary>
    public void SetOverlayWorldCoordinate(int ovlyIndex, int iSet,
      object o1, object o2, object o3) {
      if (ovlyIndex < 0 || ovlyIndex >= ovlyPlotList.Count)
        throw new ArgumentException("Invalid overlayed plot index specified.", "ovlyIndex");
      OverlayPlot ovly = (OverlayPlot)ovlyPlotList[ovlyIndex];
      ovly.iSet = iSet;
      ovly.oWCoord[0] = o1;
      ovly.oWCoord[1] = o2;
      ovly.oWCoord[2] = o3;
      PositionOverlay(ovly);
    }

    public void GetOverlayWorldCoordinate(int ovlyIndex, out int iSet,
      out object o1, out object o2, out object o3) {
      if (ovlyIndex < 0 || ovlyIndex >= ovlyPlotList.Count)
        throw new ArgumentException("Invalid overlayed plot index specified.", "ovlyIndex");
      OverlayPlot ovly = (OverlayPlot)ovlyPlotList[ovlyIndex];
      iSet = ovly.iSet;
      o1 = ovly.oWCoord[0];
      o2 = ovly.oWCoord[1];
      o3 = ovly.oWCoord[2];
    }

    protected void PositionOverlays() {
      foreach (OverlayPlot ovly in ovlyPlotList)
        PositionOverlay(ovly);
    }

    /// <summary>
    /// Both checks come before any geometry, so a stale entry fails loudly instead of moving
    /// nothing.
    /// </summary>
    protected void PositionOverlay(OverlayPlot ovly) {
      if (ovly == null)
        throw new ArgumentNullException("Null overlayed plot reference.");
      if (ovly.pcOverlay == null)
        throw new NullReferenceException("Null plot control reference for overlay.");

      // Only the size of Bounds is used. Moving it to 0,0 converts it to this control's client
      // coordinates, which the overlay child's Bounds are also expressed in.
      Rectangle rBounds = Bounds;
      rBounds.Offset(-rBounds.Left, -rBounds.Top);
      RectangleF rCtlBounds = ovly.pcOverlay.Bounds;

      PointF ptOvly;
      PointF ptMarker;
      switch (ovly.caOverlayAnchor) {
        case ContentAlignment.TopLeft:
          ptOvly = new PointF(rCtlBounds.Left, rCtlBounds.Top);
          ptMarker = new PointF(rBounds.Left, rBounds.Top);
          break;
        case ContentAlignment.TopCenter:
          // The overlay bounds are a RectangleF, so Width / 2 is already float division. The
          // result is rounded back to whole pixels only at the end.
          ptOvly = new PointF(rCtlBounds.Left + rCtlBounds.Width / 2, rCtlBounds.Top);
          ptMarker = new PointF(rBounds.Left + rBounds.Width / 2f, rBounds.Top);
          break;
        case ContentAlignment.TopRight:
          ptOvly = new PointF(rCtlBounds.Right, rCtlBounds.Top);
          ptMarker = new PointF(rBounds.Right, rBounds.Top);
          break;
        case ContentAlignment.MiddleLeft:
          ptOvly = new PointF(rCtlBounds.Left, rCtlBounds.Top + rCtlBounds.Height / 2);
          ptMarker = new PointF(rBounds.Left, rBounds.Top + rBounds.Height / 2f);
          break;
        case ContentAlignment.MiddleCenter:
          ptOvly = new PointF(rCtlBounds.Left + rCtlBounds.Width / 2, rCtlBounds.Top + rCtlBounds.Height / 2);
          ptMarker = new PointF(rBounds.Left + rBounds.Width / 2f, rBounds.Top + rBounds.Height / 2f);
          break;
        case ContentAlignment.MiddleRight:
          ptOvly = new PointF(rCtlBounds.Right, rCtlBounds.Top + rCtlBounds.Height / 2);
          ptMarker = new PointF(rBounds.Right, rBounds.Top + rBounds.Height / 2f);
          break;
        case ContentAlignment.BottomLeft:
          ptOvly = new PointF(rCtlBounds.Left, rCtlBounds.Bottom);
          ptMarker = new PointF(rBounds.Left, rBounds.Bottom);
          break;
        case ContentAlignment.BottomCenter:
          ptOvly = new PointF(rCtlBounds.Left + rCtlBounds.Width / 2, rCtlBounds.Bottom);
          ptMarker = new PointF(rBounds.Left + rBounds.Width / 2f, rBounds.Bottom);
          break;
        case ContentAlignment.BottomRight:
          ptOvly = new PointF(rCtlBounds.Right, rCtlBounds.Bottom);
          ptMarker = new PointF(rBounds.Right, rBounds.Bottom);
          break;
        // An anchor value that isn't one of the nine ContentAlignment values leaves the overlay
        // where it is.
        default:
          return;
      }
      // With data anchoring, the marker point comes from world coordinates, not the control edge.
      // axisDataIndex remaps which stored coordinate goes to each axis, so a swapped axis order
      // also swaps o1..o3 here.
      if (ovly.bOverlayOnData)
        ptMarker = WorldToScreen(ovly.iSet,
          ovly.oWCoord[axisDataIndex[0]],
          ovly.oWCoord[axisDataIndex[1]],
          ovly.oWCoord[axisDataIndex[2]]);
      // Shifts the overlay so its anchor point (ptOvly) lands exactly on the marker point. For
      // example, with TopRight, a 400-wide host and an overlay at Left 10 and Width 100, the
      // overlay moves by 400 - 110 = 290.
      rCtlBounds.Offset(ptMarker.X - ptOvly.X, ptMarker.Y - ptOvly.Y);
      ovly.pcOverlay.Bounds = Rectangle.Round(rCtlBounds);
    }

#endregion

#region Misc plot properties: bkgd, grids, cursors, axes, overlays, transparency

    // used to adjust horizontal indexes for data set and axis labels
    protected int[] axisDataIndex = new int[] { 0, 1, 2 };

    // Background image & alpha blend value
    protected int alphaBkgnd = 255;         // background image alpha

    // Layout gaps:
    protected float borderGap = 10;         // min gap between tight border
                                            // and nearest external object
    protected float separatorGap = 6;       // min gap between loosely
                                            // spaced child divisions.

#region Cursors

    //
    // Plot cursors definitions
    //

    protected PlotCursorFlagType actCursorFlag = PlotCursorFlagType.Square;

    protected float _curFlagSize = 6;
    protected float sepSz = 2;
    /// <summary>
    /// This appears to be a fraction rather than pixels.
    /// </summary>
    protected float cursorLineLength = 0.4f;

    // Cursor mode and allowed cursor mode options
    protected PlotCursorMode modeCursors = PlotCursorMode.Off;
    protected PlotCursorMode allowedCursorModes = PlotCursorMode.All;
    protected ArrayList cursorsList = new ArrayList();

    protected PlotCursorSnapMode cursorSnapMode =
      PlotCursorSnapMode.SnapToPoint;
    protected bool bCursorSnap = true;

    /// <summary>
    /// The snap radius is in the same units as the other cursor sizes.
    /// </summary>
    protected float fPtSnapRadius = 1.5f;

    protected Color colCursor = Color.Black;

    // index of cursor being dragged
    protected int iDragCursor = -1;

    protected Color highlightTraceColor = Color.Black;
    protected float highlightTraceWidth = 2;

#endregion

    // Zoom Mode
    protected AreaZoomMode areaZoom = AreaZoomMode.Off;

    // Plot user zoom area properties: resulting rectangle and drag behavior
    protected Rectangle rMouseZoomArea = Rectangle.Empty;
    /// <summary>
    /// The zoom area goes through screen and data form separately. Selections smaller than
    /// minMouseZoomSize pixels are ignored.
    /// </summary>
    protected Rectangle rMouseDataArea = Rectangle.Empty;

    // Minimum number of screen pixels for area zoom selection
    protected int minMouseZoomSize = 5;

    // index of overlay marker being dragged
    protected int dragOvlyMarkerIndex = -1;

    // offscreen buffer bitmaps
    protected SafeImage bmpBackground = new SafeImage();
    protected SafeImage bmpOffScreen = new SafeImage();

    // Thread Synchronization
    protected SafeFlag paintActive = new SafeFlag(false);

    // axis area color
    protected Color colAxes = Color.Black;

    // distance in points between axis labels and out of tree axis pane(s)
    protected float fAxisLabelGap = 3;
    // length of axis tick lines
    protected float fAxisTickSize = 5;

    // size of active drawing area, constant for a given control size
    protected RectangleF dataArea = RectangleF.Empty;

    // Size of active drawing area in world coordinates, based on
    // limits set by PlotXyz functions or maximum data limits if those
    // functions haven't been called
    protected RectangleF activeArea = RectangleF.Empty;

    protected RectangleF cursorArea = RectangleF.Empty;

    // Clipping region corresponding to the dataArea
    protected GraphicsPath frameData = new GraphicsPath();

    // Right click context menu
    protected ContextMenuStrip mnuRightClick = new ContextMenuStrip();
#endregion

#region Gridlines

    // Gridlines/background

    // Gridine color and transparency
    protected Color colGrid = Color.Black;
    /// <summary>
    /// 76 is about 30% of 255 and shows up as GridOpacity 30.
    /// </summary>
    protected int alphaGrid = 76;         // 30% opacity.
#endregion

    // Overall Zoom
    protected float fScale = 1;

    // User Zoom
    protected float userFScale = 1;

    /// <summary>
    /// The value is set only at declaration in this file.
    /// </summary>
    protected bool checkConnectingLines = true;

    protected RectangleF pointsRect = RectangleF.Empty;

    // Holds last "real" user zoom area, not the default. When comparing
    // before/after area allow some comparison "fuzz" to avoid odd roundoff
    // problems in selecting the right render method.
    protected Rectangle lastAreaZoomRect = Rectangle.Empty;

    #region NaN

    protected bool bShowNaNs = true;
    protected Color nanColor = Color.Black;
    protected int nanSize = 2;
    protected int nanSize2 = 1;

    #endregion

    // Plot cursor properties
    protected PlotCursorDisplayMode cursorDisplayMode =
      PlotCursorDisplayMode.Top;

    protected string[] sCursInfoFormat = new string[] { "", "", "" };

#region Special effect x/y bands

    // Special effect x/y bands displayed in the background
    protected ArrayList bkgBandList = new ArrayList();

#endregion

#region Measurements and Overlays

    // Active overlays
    protected ArrayList activeOvlyList = new ArrayList();

#endregion

    /// <summary>
    /// Property returns maximum number of data points
    /// of all sets being plotted. Does not depend on empty/offset data.
    /// </summary>
    public int MaximumDataPoints {
      // Takes the largest point count over all data sets. With no data sets the result is 0.
      get {
        int n = 0;
        for (int i = 0; i < dataSetList.Count; i++) {
          DataSet ds = (DataSet)dataSetList[i];
          if (ds.data.Points > n)
            n = ds.data.Points;
        }
        return (n);
      }
    }

    /// <summary>
    /// Object that owns this plot.
    /// </summary>
    public object OwningObject {
      get { return (oOwningObject); }
      set { oOwningObject = value; }
    }

    protected string[] coordNames = new string[] { "X", "Y", "Z" };

    /// <summary>
    /// Default constructor.
    /// </summary>
    public QuavirexPlot() : base() {

      // Designer components must exist before the styles and fonts below are set up.
      InitializeComponent();

      // Set control styles to guarantee required painting operations:
      // clip child controls, use custom painting, and use double buffering.
      SetStyle(ControlStyles.Selectable, true);
      // UserPaint together with AllPaintingInWmPaint means all drawing, background included,
      // happens in the paint override. DoubleBuffer prevents flicker.
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);

      // Forces the stored background alpha onto BackColor. OnBackColorChanged then re-imposes this
      // same alpha on any later color assignment.
      Color c = Color.FromArgb(alphaBkgnd, BackColor);
      BackColor = c;

      fntAxisTickBase = new Font(
        Resources.PlotControl_DefaultAxisTickFontFamily,
        DrawingTools.BaseAxisTickFontSize, FontStyle.Regular,
        GraphicsUnit.Pixel);
      fntAxisLabelBase = new Font(
        Resources.PlotControl_DefaultAxisLabelFontFamily,
        DrawingTools.BaseAxisLabelFontSize, FontStyle.Regular,
        GraphicsUnit.Pixel);

      overlayFontBase = new Font(
        Resources.PlotControl_DefaultOverlayFontFamily,
        DrawingTools.BaseOverlayFontSize, FontStyle.Regular,
        GraphicsUnit.Pixel);
      activeOverlayFontBase = new Font(
        Resources.PlotControl_DefaultActiveOverlayFontFamily,
        DrawingTools.BaseActiveOverlayFontSize, FontStyle.Regular,
        GraphicsUnit.Pixel);
      msgFontBase = new Font(
        Resources.PlotControl_MessageFontFamily, 12.0f, FontStyle.Regular,
        GraphicsUnit.Pixel);

      // Must run after all the base fonts exist and before the axes are created, because the axes
      // take fntAxisTick, which this call produces.
      AdjustFontSizes();

      blkBrush = new SolidBrush(Color.Black);

      // Exactly three axes and three tick formats, one for each of X, Y and Z, as
      // SetAxisTickFormat indexes 0..2 assume.
      axis = new Axis[3];
      sAxisTickFormat = new string[3];
      for (int i = 0; i < 3; i++) {
        sAxisTickFormat[i] = String.Empty;
        axis[i] = new NumericAxis();
        axis[i].Parent = this;
        axis[i].TickFont = fntAxisTick;
        axis[i].TickFormat = sAxisTickFormat[i];
      }

      InitOverlayPanes();

      InitCursorDisplay();

      // The timer first fires immediately (due time 0) and then repeats every period. Its callback
      // runs on a thread-pool thread, not the UI thread.
      if (loadTimerPeriod > 0) {
        TimerCallback tcb = new TimerCallback(CheckLoading);
        loadTimer = new System.Threading.Timer(tcb, null, 0, loadTimerPeriod);
      }
    }

    /// <summary>
    /// IDispose pattern implementation.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged
    /// resources, false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing) {

      // Both the base fonts and the derived fonts are owned by this control and disposed here.
      // Fonts assigned through the font properties are therefore disposed with it too.
      if (disposing) {

        if (loadTimer != null) {
          loadTimer.Dispose();
          loadTimer = null;
        }

        if (blkBrush != null)
          blkBrush.Dispose();

        if (msgFont != null)
          msgFont.Dispose();
        if (msgFontBase != null)
          msgFontBase.Dispose();
        if (activeOverlayFont != null)
          activeOverlayFont.Dispose();
        if (activeOverlayFontBase != null)
          activeOverlayFontBase.Dispose();
        if (overlayFont != null)
          overlayFont.Dispose();
        if (overlayFontBase != null)
          overlayFontBase.Dispose();
        if (fntAxisLabel != null)
          fntAxisLabel.Dispose();
        if (fntAxisLabelBase != null)
          fntAxisLabelBase.Dispose();
        if (fntAxisTick != null)
          fntAxisTick.Dispose();
        if (fntAxisTickBase != null)
          fntAxisTickBase.Dispose();

        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Control background opacity (0 to 100).
    /// </summary>
    [Description("How opaque or transparent the control is. 0 is transparent, 100 is opaque")]
    [Category("Appearance")]
    public int Opacity {
      // Adding 0.5 before the int cast rounds to nearest instead of truncating, so a Set/Get round
      // trip keeps the value. For example, alpha 76 gives 0.5 + 29.8 = 30.3, which reads back as
      // 30.
      get {
        // Need to round the conversion rather than allow it to
        // truncate.
        float fltOpaque = 0.5f + 100.0f*alphaBkgnd/255;
        if (fltOpaque > 100.0f) fltOpaque = 100.0f;
        if (fltOpaque < 0.0f) fltOpaque = 0.0f;

        return (int) fltOpaque;
      }
      set {
        // The set truncates and the get rounds, so Opacity = 30 gives alpha (int)76.5 = 76, which
        // reads back as 30. Values outside 0..100 are clamped to an alpha of 0..255 rather than
        // rejected.
        int alpha = (int) (value*255f/100f);
        if (alpha > 255) alpha = 255;
        if (alpha < 0) alpha = 0;

        alphaBkgnd = alpha;
        Color c = Color.FromArgb(alphaBkgnd, BackColor);
        BackColor = c;

        Invalidate();
        return;
      }
    }

    /// <summary>
    /// Color of plot gridlines.
    /// </summary>
    [Description("The color of gridlines on the plot")]
    [Category("Appearance")]
    public Color GridColor {
      get { return (colGrid); }
      set {
        colGrid = value;
        RefreshDisplay(LayoutChange.None);
      }
    }

    /// <summary>
    /// Plot gridline opacity (0 to 100).
    /// </summary>
    [Description("Plot gridline opacity. 0 is transparent, 100 is opaque")]
    [Category("Appearance")]
    public int GridOpacity {
      // Rounds instead of truncating so that GridOpacity = 30 (alpha 76) reads back as 30 rather
      // than 29.
      get {
        // Need to round the conversion rather than allow it to
        // truncate.
        float fltOpaque = 0.5f + 100.0f*alphaGrid/255;
        if (fltOpaque > 100.0f) fltOpaque = 100.0f;
        if (fltOpaque < 0.0f) fltOpaque = 0.0f;

        return (int) fltOpaque;
      }
      set {
        // Same truncate-on-set, round-on-get conversion as Opacity. The default alphaGrid of 76
        // reads back as 30.
        int alpha = (int) (value*255f/100f);
        if (alpha > 255) alpha = 255;
        if (alpha < 0) alpha = 0;

        alphaGrid = alpha;
        RefreshDisplay(LayoutChange.None);
      }
    }

    /// <summary>
    /// If true, gridlines are shown on the plot.
    /// </summary>
    [Description("Display gridlines on plot")]
    [Category("Appearance")]
    public bool ShowGrid {
      get { return (bShowGrid); }
      set {
        bShowGrid = value;
        RefreshDisplay(LayoutChange.None);
      }
    }

    protected override void OnBackColorChanged(EventArgs e) {
      // Setting BackColor inside its own change handler raises this handler again. The alpha
      // comparison stops that recursion once the alpha matches alphaBkgnd. Base OnBackColorChanged
      // is called only once the alpha matches, so subscribers see the final color.
      if (BackColor.A != alphaBkgnd) {
        Color c = Color.FromArgb(alphaBkgnd, BackColor);
        BackColor = c;
        Invalidate();
      } else {
        base.OnBackColorChanged(e);
      }
    }

    public int LoadCheckPeriod {
      get { return (loadTimerPeriod); }
      set {
        // Changing the period resets the load statistics so averages from the old period aren't
        // mixed into the new one.
        if (value != loadTimerPeriod) {
          loadingSum = 0;
          loadingCount = 0;
          needPaint = 0;
          loadTimerPeriod = value;
          // A zero or negative period stops load checking completely, and the timer is disposed.
          if (loadTimerPeriod <= 0) {
            if (loadTimer != null) {
              loadTimer.Dispose();
              loadTimer = null;
            }
          } else {
            if (loadTimer == null) {
              TimerCallback tcb = new TimerCallback(CheckLoading);
              loadTimer = new System.Threading.Timer(tcb, null, 0, loadTimerPeriod);
            } else {
              // Reusing the existing timer restarts it with an immediate first check at the new
              // period.
              loadTimer.Change(0, loadTimerPeriod);
            }
          }
        }
      }
    }

    public event LoadingReportDelegate LoadingReport;
  }
}
