/*
 * Plot control for a stability diagram. The FRF magnitude and a reconstructed FRF are drawn
 * against frequency on the Y axis, and stability symbols are drawn as points against model order
 * on the alternate YY axis. Calculated mode shapes appear as translucent vertical markers, which
 * SelectCalculatedModeShape can highlight. Each added trace takes the next trace-attribute slot
 * through the shared _attributeIdx counter, so ClearData must run before a new set of traces to
 * restart at slot 0. A cursor overlay reports coordinates, and GetBasePlot renders the control to
 * an image for a report.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;

using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Calculations;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
  public class ModalStabilityPlot : QuavirexPlotXYY
  {
    protected MeasurementOverlay _ovlyCursor;
    protected MeasurementOverlay _ovlyMarker;
    protected const string _PAD = "    ";
    /// <summary>
    /// Pairs a calculated mode shape with the marker drawn for it.
    /// </summary>
    struct ModeShapeOverlay
        {
        public CalculatedModeShape calculatedModeShape;
        public MarkerOverlay markerOverlay;
        }
    /// <summary>
    /// Keyed by each mode shape's frequency exactly as calculated; SelectCalculatedModeShape
    /// compares these keys only after rounding them to three decimals.
    /// </summary>
    Dictionary<double,ModeShapeOverlay> _markerOverlays;
    /// <summary>
    /// The last marker coloured by SelectCalculatedModeShape, or null when none is highlighted.
    /// </summary>
    MarkerOverlay _selectedMarkerOverlay;
    /// <summary>
    /// Next free trace-attribute slot; each method that adds a trace assigns its colours here and
    /// then advances the counter.
    /// </summary>
    int _attributeIdx;
    /// <summary>
    /// An alpha of 125 out of 255 makes stability points and unselected markers roughly half
    /// transparent.
    /// </summary>
    static int ALPHA = 125;
    private IContainer components;


    public ModalStabilityPlot()
    {
      InitializeComponent();
      Dock = DockStyle.Fill;
      SetupModalStabilityPlot();
      _markerOverlays = new Dictionary<double,ModeShapeOverlay>();
      _selectedMarkerOverlay = null;
    }

    private void SetupModalStabilityPlot()
    {
      CursorMode = PlotCursorMode.Orthogonal;
      CursorDisplayMode = PlotCursorDisplayMode.ShowInfoInCursorPane;

      BackColor = QuavirexPlotSetup.ColorBackground;
      CursorLineWidth = 2;

      CursorFlag = PlotCursorFlagType.DownArrowTri;
      ReferenceCursorFlag = PlotCursorFlagType.UpArrowTri;
      CursorLineLength = 0; // no line in plot, just in the pane between axis and cursor info.
      CursorFlagSize = 10;
      LineWidth = 2;
      ShowAxisClickLimits = false;

      SetCoordinateNames(new[] { "Freq", "Mag" });
      EnableMeasurementOverlay(MeasurementOverlays.Cursor);
      OverlayPane pane = GetOverlayPane(OverlayPaneType.Top);
      pane.SizingString = "FRF Start:";
      pane.ShowFrame = false;

      SetAxisCursInfoFormat(PlotAxis.XAxis, "0.0000");
      SetAxisCursInfoFormat(PlotAxis.YAxis, "0.0000");

      _ovlyCursor = new MeasurementOverlay("cursor");
      _ovlyCursor.SetText(1, new[] { " " });
      _ovlyCursor.SkipLines = 1;
      _ovlyCursor.PaneBottom = true;
      _ovlyCursor.TextAlignment = StringAlignment.Near;
      _ovlyCursor.SizingString = "AMP - X / AMP - Y";
      _ovlyCursor.NotifyCallback = OvlyCursorNotificationCatcher;
      _ovlyCursor.NotifyFilter = MeasurementOverlay.OverlayUpdates.CursorPos | MeasurementOverlay.OverlayUpdates.CursorRef;
      AddMeasurementOverlay(OverlayPaneType.Top, _ovlyCursor);

      _ovlyMarker = new MeasurementOverlay( "marker" );
      _ovlyMarker.SetText(1, new[] { " " });
      _ovlyMarker.SkipLines = 1;
      _ovlyMarker.PaneBottom = true;
      _ovlyMarker.TextAlignment = StringAlignment.Near;
      _ovlyMarker.SizingString = "AMP - X / AMP - Y";
      AddMeasurementOverlay(OverlayPaneType.Top, _ovlyMarker);

      AllowDrop = false;

      AutoScaleYAxisToXAxisRange = true;
      AutoScaleYYAxisToXAxisRange = true;
      // This comes after the QuavirexPlotSetup assignment above, so this is the background colour
      // that stays.
      BackColor = System.Drawing.SystemColors.ControlLightLight;
      YYAxisLabel = "Order";
      YYAxisColor = System.Drawing.Color.DeepSkyBlue;
      YYAxis.LimitZoomPan = true;
      YYAxis.IncludeInRange(0, false);
      YAxisLabel = "Magnitude";
      YAxisColor = System.Drawing.Color.OrangeRed;
      YAxis.LimitZoomPan = true;
      XAxisLabel = "Frequency (Hz)";
      XAxis.LimitZoomPan = true;

      // Provides 80 default attribute slots, the range that _attributeIdx indexes into.
      SetDefaultAttributes(new TraceAttributes[80]);
    }

    public void ClearData()
    {
      // Clears the plotted data through the base overload, then resets the marker dictionary and
      // the attribute counter so the next trace starts again at slot 0.
      ClearData(true);
      _markerOverlays.Clear();
      if(_ovlyMarker != null)
        _ovlyMarker.Hidden = true;
      _attributeIdx = 0;
    }

    public void SetFRF(double[] frfMag, double deltaFreq, double opticalFMax, double[] binFreqs, string form, string units, double maxFreq)
    {
      // The X axis is fixed to the range 0 to maxFreq before data is added, so the frequency view
      // does not follow the data range.
      XAxis.SetFixedScale(0,maxFreq,true);
      TraceAttributes ta1 = new TraceAttributes(); 
      ta1.LineColor = Color.OrangeRed;
      SetAttributeSet(_attributeIdx, ta1);
      _attributeIdx++;
      // Bins above opticalFMax are cut off, with the truncated quotient as the kept count; for
      // example, 500 / 0.5 keeps 1000 bins. Array.Resize replaces only the local references, so
      // the caller's arrays keep their length.
      int binIdx = (int)(opticalFMax / deltaFreq);
      
      if(binIdx < frfMag.Length )
        Array.Resize(ref frfMag, binIdx);
      if(binIdx < binFreqs.Length )
        Array.Resize(ref binFreqs, binIdx);

      // Bin 0, the zero-frequency value, is skipped in both arrays, so the trace has one point
      // fewer than the kept bins: 999 in the example above.
      Data2Num data = new Data2Num();
      data.Populate(frfMag.Length -1,  // exclude 0 offset
        DoubleToFloat(binFreqs.Skip(1).ToArray()), // x being data
        DoubleToFloat(frfMag.Skip(1).ToArray())  );
      
      AddData(data);
      YAxisLabel = form +" "+ units;

    }

    public void SetFRFRecon(double[] frfMag, double deltaFreq, double opticalFMax, double[] binFreqs, double minFreq, double maxFreq)
    {
      TraceAttributes ta = new TraceAttributes(); 
      ta.LineColor = Color.DarkGreen;
      SetAttributeSet(_attributeIdx, ta);
      _attributeIdx++;
      // Rounded bin indices select the x values. For example, minFreq 10, maxFreq 200 and
      // deltaFreq 0.5 give bins 20 to 399, which is 380 frequencies. The point count comes from
      // frfMag after truncation, so frfMag is expected to hold one magnitude per selected
      // frequency.
      int minFreqIdx = (int)Math.Round(minFreq / deltaFreq);
      int maxFreqIdx = (int)Math.Round(maxFreq / deltaFreq);
      int binIdx = (int)(opticalFMax / deltaFreq);
      if(binIdx < frfMag.Length )
        Array.Resize(ref frfMag, binIdx);
      double[] doubleData   = binFreqs.Take(maxFreqIdx).Skip(minFreqIdx).ToArray();

      Data2Num data = new Data2Num();
      data.Populate(frfMag.Length, 
      DoubleToFloat(doubleData), //x being the data
      DoubleToFloat(frfMag));
      
      AddData(data);
    }

    /// <summary>
    /// stabSymbols must contain the keys d, f and s. Each key becomes its own point trace, told
    /// apart by circle, triangle and square-outline shapes.
    /// </summary>
    public void SetStabilityData(Dictionary<string, List<StabSymbol>> stabSymbols)
    {
      // d
      float[] xdValues = new float[1]; 
      float[] ydValues = new float[1]; 
      TraceAttributes ta1 = new TraceAttributes(); 
      ta1.LineMode = TraceAttributes.LineStyle.NoLine;
      ta1.ShowPoints = true;
      ta1.PointColor = Color.FromArgb( ALPHA, Color.DeepSkyBlue);
      ta1.PointShape = TraceAttributes.PointShapeType.Circle;
      ta1.PointSize = 5;
      SetAttributeSet(_attributeIdx, ta1);
      _attributeIdx++;
      bool success = stabSymbols.TryGetValue("d", out List<StabSymbol> list1);
      // An empty list leaves one point at 0 for its group.
      if(list1.Count>0){
        xdValues = DoubleToFloat(list1.Select((StabSymbol d) => { return d.order; }).ToArray());
        ydValues = DoubleToFloat(list1.Select((StabSymbol d) => { return d.freq; }).ToArray());
      }
      Data2Num data1 = new Data2Num();
      // Frequencies are passed first and orders second, so frequency lands on X and order on the
      // YY axis selected by AlternateAxis.
      data1.Populate(xdValues.Length, ydValues, xdValues);
      data1.AlternateAxis = true;
      AddData(data1);

      // f      
      TraceAttributes ta2 = new TraceAttributes(); 
      ta2.LineMode = TraceAttributes.LineStyle.NoLine;
      ta2.ShowPoints = true;
      ta2.PointColor = Color.FromArgb( ALPHA, Color.DeepSkyBlue);
      ta2.PointShape = TraceAttributes.PointShapeType.Triangle;
      ta2.PointSize = 5;
      SetAttributeSet(_attributeIdx, ta2);
      _attributeIdx++;
      bool success2 = stabSymbols.TryGetValue("f", out List<StabSymbol> list2);
      // Fresh one-element arrays make an empty f list plot a single point at 0 instead of reusing
      // the d values.
      xdValues = new float[1];
      ydValues = new float[1];
      if(list2.Count>0){
          xdValues = DoubleToFloat(list2.Select((StabSymbol f) => { return f.order; }).ToArray());
          ydValues = DoubleToFloat(list2.Select((StabSymbol f) => { return f.freq; }).ToArray());
      }
      Data2Num data2 = new Data2Num();
      data2.Populate(xdValues.Length, ydValues, xdValues);
      data2.AlternateAxis = true;
      AddData(data2);
      
      // s     
      TraceAttributes ta3 = new TraceAttributes(); 
      ta3.LineMode = TraceAttributes.LineStyle.NoLine;
      ta3.ShowPoints = true;
      ta3.PointColor = Color.FromArgb( ALPHA, Color.DeepSkyBlue);
      ta3.PointShape = TraceAttributes.PointShapeType.SquareOutline;
      ta3.PointSize = 5;
      SetAttributeSet(_attributeIdx, ta3);
      _attributeIdx++;
      bool success3 = stabSymbols.TryGetValue("s", out List<StabSymbol> list3);
      xdValues = new float[1];
      ydValues = new float[1];
      if(list3.Count>0){
          xdValues = DoubleToFloat(list3.Select((StabSymbol s) => { return s.order; }).ToArray());
          ydValues = DoubleToFloat(list3.Select((StabSymbol s) => { return s.freq; }).ToArray());
      }
      Data2Num data3 = new Data2Num();
      data3.Populate(xdValues.Length, ydValues, xdValues);
      data3.AlternateAxis = true;
      AddData(data3);
      
    }

    public void SetCalculatedModeShapes(List<CalculatedModeShape> calculatedModeShapes)
    {
      foreach(CalculatedModeShape cms in calculatedModeShapes)
      {
        // Each marker is a vertical line at the mode's frequency in X-axis units. Its label gives
        // frequency and damping to two decimals, for example (12.35, 0.02).
        MarkerOverlay markerOverlay = new MarkerOverlay("p"+cms.frequency.ToString(), PlotAxis.XAxis, MarkerOverlay.CoordinateType.LogicalUnits);
        float[] coordinates = new float[] { (float)cms.frequency };
        markerOverlay.Label = "("+cms.frequency.ToString("0.00")+", "+cms.dampingfactor.ToString("0.00")+")"; 
        markerOverlay.LabelFill = true;
        markerOverlay.SetMarkerCoordinates(coordinates);
        markerOverlay.MarkerColor = Color.FromArgb( ALPHA, Color.DeepSkyBlue);
        markerOverlay.LabelStyle = MarkerOverlay.LabelType.Right;
        markerOverlay.FlagType =  PlotCursorFlagType.Star;
        markerOverlay.FlagSize = 9;
        markerOverlay.LineWidth = 2;
        markerOverlay.LabelFill = true;
        markerOverlay.Adjustable = false;
        AddActiveOverlay(markerOverlay);
        // Dictionary.Add throws for a frequency already present, including one left from an
        // earlier call that was not cleared. By then the marker for that frequency has already
        // been added to the plot.
        _markerOverlays.Add(cms.frequency,new ModeShapeOverlay(){calculatedModeShape = cms, markerOverlay = markerOverlay});
      }
    }

    public void SelectCalculatedModeShape(ModeShape shape)
    {
        // reset the selected one if the frequency is not in modeshape range
        foreach(var m in _markerOverlays)
          {
            // Keys and limits are rounded to three decimals before they are compared, so 12.3456
            // counts as 12.346.
            if(Math.Round(m.Key,3) < Math.Round(shape.MinFrequency,3) || Math.Round(m.Key,3) > Math.Round(shape.MaxFrequency,3))
            {
                _selectedMarkerOverlay = m.Value.markerOverlay;
                _selectedMarkerOverlay.MarkerColor = Color.FromArgb( ALPHA, Color.DeepSkyBlue);
                _selectedMarkerOverlay.LineWidth = 2;
            }
          }     
        // Cleared after the reset loop so that it ends non-null only if the loop below highlights
        // a marker.
        _selectedMarkerOverlay = null;
        // update the color of the marker overlays if the frequency is the center frequency of the ModeShape
        foreach(var m in _markerOverlays)
        {
            // A shape holding a list of mode shapes highlights every marker inside its rounded
            // frequency range. A shape without one highlights only a marker whose key equals
            // CenterFrequency exactly, with no rounding.
            if(shape.ListModeShapes.Count > 0)
              {
                if(Math.Round(m.Key,3) >= Math.Round(shape.MinFrequency,3) && Math.Round(m.Key,3) <= Math.Round(shape.MaxFrequency,3)) 
                {
                  _selectedMarkerOverlay = m.Value.markerOverlay;     
                  _selectedMarkerOverlay.MarkerColor = Color.Black;
                  _selectedMarkerOverlay.LineWidth = 2;
                }
              }
            else if(m.Key == shape.CenterFrequency)
            {
                _selectedMarkerOverlay = m.Value.markerOverlay;
                _selectedMarkerOverlay.MarkerColor = Color.Black;
                _selectedMarkerOverlay.LineWidth = 2;
            }
        }
        // When nothing is highlighted, the marker text overlay is hidden.
        if(_selectedMarkerOverlay == null)
          _ovlyMarker.Hidden = true;
    }

    private static float[] DoubleToFloat(double[] d)
    {
      float[] f = new float[d.Length];
      for(int i =0; i < d.Length;i++)
      {
        f[i] = (float)d[i];
      }
      return f;
    }

    /// <summary>
    /// For a cursor notification, the text has two lines: the coordinate names and their values,
    /// each joined by " / ", with the value line indented by _PAD (for example, Freq / Mag above
    /// the two values). With no cursor transform there are zero lines. Any other notification hides
    /// the overlay behind one blank line. The method always returns true.
    /// </summary>
    protected virtual bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
    {
      hide = false;
      if (oInfo is NotifyInfoCursor)
      {
        string[] pXAxisCursInfoFormat = new string[2];
        GetAxisCursInfoFormat(PlotAxis.XAxis, out pXAxisCursInfoFormat[0]);
        GetAxisCursInfoFormat(PlotAxis.YAxis, out pXAxisCursInfoFormat[1]);
        string[] strArray = new string[3]
        {
              string.Empty,
              string.Empty,
              string.Empty
        };
        object[] objArray = new object[3];
        string[] strArray2 = new string[3]
        {
              string.Empty,
              string.Empty,
              string.Empty
        };
        GetCoordinateNames(out strArray);
        // Only the first transformed coordinate is tested; null means there is no cursor position
        // to report.
        GetCursorTransf(out objArray[0], out objArray[1], out objArray[2]);
        lines = 0;
        lines = 0;
        if (objArray[0] != null)
        {
          GetCoordinateStrings(objArray, out strArray2);
          lines += 2;
        }
        text = new string[lines];
        int index = 0;
        if (objArray[0] != null)
        {
          // base.Dimensions sets how many coordinates are joined; the names come from
          // SetCoordinateNames in the setup.
          for (int coord = 0; coord < base.Dimensions; ++coord)
          {
            if (coord == 0)
              text[index + 1] += _PAD;
            if (coord > 0)
            {
              text[index] += " / ";
              text[index + 1] += " / ";
            }
            text[index] += strArray[coord];
            text[index + 1] += strArray2[coord];
          }
          index += 2;
        }
      }
      else
      {
        lines = 0;
        lines = 1;
        text = new string[] { " " };
        hide = true;
      }
      return true;
    }

    public Image GetBasePlot()
    {
      // convert the Quavirex plot to a bitmap image for the report
      var mFormat = System.Drawing.Imaging.ImageFormat.Png;
      Image srcImage = null;
      // The bitmap is sized to the client area, and the control paints itself into it.
      using (var bmp = new Bitmap(this.ClientSize.Width, this.ClientSize.Height))
      {
        this.DrawToBitmap(bmp, this.ClientRectangle);
        using (MemoryStream stream = new MemoryStream())
        {
          bmp.Save(stream, mFormat);
          // Image.FromStream needs its stream to stay open for the image's lifetime, so the image
          // is copied into a new Bitmap that outlives the stream. The caller owns the returned
          // image and disposes it.
          using (Image streamImage = Image.FromStream(stream))
            srcImage = new Bitmap(streamImage);
        }
      }
      return srcImage;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }

    #endregion
  }  
}
