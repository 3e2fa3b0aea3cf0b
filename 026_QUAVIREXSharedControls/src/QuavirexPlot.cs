/*
 * Abstract base of a plot user control that holds the list of data sets (traces), three axis
 * slots, cursor settings and the table of default trace attribute sets, and reports changes
 * through events. Every SetData and AddData overload funnels into one full overload. That overload
 * validates the input, waits for any paint pass to finish, stores a DataCtrl request in dataCtl,
 * and then calls DoSetData or DoAddData. Those build a DataSet, give it a default attribute set
 * and name, sync its transforms, and reorder the traces. They then either rescale with ResetPlot
 * or redraw with RefreshDisplay, and finally call DataChanged and notify the measurement overlays.
 * Subclasses supply world-to-screen mapping, rendering and cursor drawing through the abstract
 * members.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Properties;
using System.Threading;

using QUAVIREX.Segmentation;


namespace QUAVIREX.Shared.Controls
{
  public abstract partial class QuavirexPlot : UserControl, ISupportInitialize, IDrawable, IOverlayable, IOpacity
  {
    public event RightClickDelegate RightClicked;

    public event PointSelectDelegate PointSelected;

    public event CursorMoveDelegate CursorMoved;
    public event CursorMoveDelegate ReferenceCursorMoved;

    public event CursorClearDelegate CursorClear;

    public event AxisUnitChangeDelegate AxisUnitChange;

    /// <summary>
    /// Raises AxisUnitChange with this plot as sender, passing axis, type and userSet through
    /// unchanged; the null test skips the call when nobody is subscribed, since invoking a null
    /// delegate would throw.
    /// </summary>
    internal void NotifyAxisUnitChange(PlotAxis axis, AxisUnitChangeType type, bool userSet)
    {
      if (null != AxisUnitChange)
      {
        AxisUnitChange(this, axis, type, userSet);
      }
    }

    public event AxisScaleChangeDelegate AxisScaleChange;

    /// <summary>
    /// Virtual, so a subclass may change how a scale change is raised; the base only forwards to
    /// subscribers when any exist.
    /// </summary>
    internal virtual void NotifyAxisScaleChange(PlotAxis axis)
    {
      if (null != AxisScaleChange)
      {
        AxisScaleChange(this, axis);
      }
    }

    public event AxisUserLimitChangeDelegate AxisUserLimitChange;

    internal virtual void NotifyAxisUserLimitChange()
    {
      if (null != AxisUserLimitChange)
      {
        AxisUserLimitChange(this);
      }
    }

    public event LayoutChangeDelegate LayoutChanged;

    private IContainer components;
    protected Type dataSetType;

    protected int dataSetDimensions;
    private BodyContextMenuFeatures bodyContextMenuFeatures;


    /// <summary>
    /// The mask that Enable/DisableBodyContextMenuFeature apply before touching the current flags;
    /// the base allows only Test, and a subclass can widen it by overriding.
    /// </summary>
    public virtual BodyContextMenuFeatures ValidBodyContextMenuFeatures
    {
      get
      {
        return BodyContextMenuFeatures.Test;
      }
    }

    public virtual BodyContextMenuFeatures CurrentBodyContextMenuFeatures
    {
      get
      {
        return bodyContextMenuFeatures;
      }
    }

    /// <summary>
    /// Masking first means bits outside the valid set never reach bodyContextMenuFeatures; for
    /// example, with only Test valid, enabling Test plus any other flag adds just Test.
    /// Already-enabled bits are kept because the result is ORed in.
    /// </summary>
    public virtual void EnableBodyContextMenuFeature(BodyContextMenuFeatures features)
    {
      features &= ValidBodyContextMenuFeatures;
      bodyContextMenuFeatures |= features;
    }

    /// <summary>
    /// Clears only the masked bits and leaves every other current flag as it is.
    /// </summary>
    public virtual void DisableBodyContextMenuFeature(BodyContextMenuFeatures features)
    {
      features &= ValidBodyContextMenuFeatures;
      bodyContextMenuFeatures &= ~features;
    }

    public int Dimensions
    {
      get
      {
        return plotDimensions;
      }
    }

    /// <summary>
    /// Round-robin position into defaultTraceAttrib used by GetTraceDefaultIndex when attributes
    /// are not fixed to the trace index.
    /// </summary>
    protected int traceDefaultIndex;
    /// <summary>
    /// Counter used to build generated trace names; reset to 0 by ClearData and DoSetData, advanced
    /// once per added data set.
    /// </summary>
    protected int nextTrace;

    /// <summary>
    /// Pending data request that DoSetData and DoAddData read; it must be set before either is
    /// called, or they throw.
    /// </summary>
    protected DataCtrl dataCtl;
    protected bool fixAttributesToIndex;
    /// <summary>
    /// When true, DoAddData, UpdateData and AddDataPoint take the full ResetPlot path even if the
    /// caller asked for an update-only refresh.
    /// </summary>
    protected bool forceRescale;
    /// <summary>
    /// Three axis slots: 0 holds X or PolarAngle, 1 holds Y or PolarRadius, 2 holds Z, as mapped by
    /// SetAxis and GetAxisID.
    /// </summary>
    protected Axis[] axis;

    protected MeasurementOverlays measurementOverlays;
    protected float leftOverlayWidth;
    protected float rightOverlayWidth;
    protected bool hideEmptyOverlayPanes;
    protected PlotCursorFlagType refCursorFlag;
    protected bool cursorCrosshair;
    protected bool highlightCursorTrace;
    protected bool highlightTraceOverrideColor;
    protected int _lineWidth;
    protected bool reverseTraces;
    protected ColorTable colorTable;

    protected bool harmUseRefCursor;
    protected object harmCurPeriod;

    protected int _lineWidthCursor;

    protected bool bMicroCursor;

    protected bool bInitialized;

    protected AreaZoomMode allowedAreaZoom;
    protected bool areaZoomEvents;
    protected bool mouseZoomDrag;
    protected Point ptMouseZoomStart;
    protected Point ptMouseZoomLast;

    protected bool bCursorDrag;
    protected bool bCursorDragAll;
    protected bool bOvlyDrag;
    protected MarkerOverlay dragOverlay;


    protected Font fntAxisTickBase;
    protected Font fntAxisTick;
    protected Font fntAxisLabelBase;
    protected Font fntAxisLabel;
    protected string[] sAxisTickFormat;

    protected Font overlayFontBase;
    protected Font overlayFont;
    protected Font msgFontBase;
    protected Font msgFont;
    protected SolidBrush blkBrush;

    protected object oOwningObject;

    protected bool bShowGrid;
    /// <summary>
    /// Bumped by DataChanged on each data change.
    /// </summary>
    protected int needPaint;

    protected int loadingSum;
    protected int loadingCount;
    protected System.Threading.Timer loadTimer;
    protected int loadTimerPeriod;

    protected bool suppressPaint;

    protected bool autoscaleFonts;
    protected float extraLeftBorder;
    protected float extraRightBorder;
    protected float extraTopBorder;
    protected float extraBottomBorder;

    LayoutChange layoutChanges;
    PlotAxis layoutChangeAxis;

    protected bool pointSelected;
    float pointsMinX;
    float pointsMaxX;
    float pointsMinY;
    float pointsMaxY;


    protected float fTachAngle;

    protected int[] traceOrder;
    protected bool bClipToDS;

    protected TraceAttributes.PointShapeType nanShape;
    protected int nanPenWidth;
    protected bool nanFill;

    protected System.Windows.Forms.ToolTip tTip;

    protected int inUpdate;
    protected bool wrapTrace;
    protected bool wrapPoint;

    protected CursorDisplay cursorDisplay;

    protected float fHeadRoomHt;

    protected float fCursInfoHt;
    protected float fCursInfoWd;

    protected Font activeOverlayFontBase;
    protected Font activeOverlayFont;

    /// <summary>
    /// Coordinate mapping, rendering and cursor drawing are left to each concrete plot type.
    /// </summary>
    protected abstract PointF Origin(int iSet);
    public abstract float AxisWorldToScreen(PlotAxis ax, int iSet, object o);
    public abstract object AxisScreenToWorld(PlotAxis ax, int iSet, float f);
    public abstract float AxisScaleWorldToScreen(PlotAxis ax, int iSet, object o);
    public abstract object AxisUnscaleScreenToWorld(PlotAxis ax, int iSet, float f);
    protected abstract PointF WorldToScreen(int iSet, object o1, object o2, object o3);
    protected abstract void RenderPlotImage(Graphics grf);
    protected abstract void DrawCursors(Graphics grf);
    public abstract void ResetPlot();

    protected string debugLog;

    bool _touchUIMode;

    protected void ResetTraceDefaultIndex()
    {
      traceDefaultIndex = 0;
    }

    /// <summary>
    /// Two modes. With fixAttributesToIndex set, the result is the current data set count modulo
    /// the number of attribute sets. Because callers ask before adding the new set, with 4
    /// attribute sets and 5 sets listed the new trace gets 1. Otherwise it returns the round-robin
    /// value and advances it, wrapping at the array length: with 3 sets the sequence is 0, 1, 2, 0.
    /// With an empty attribute array the modulo throws DivideByZeroException.
    /// </summary>
    protected virtual int GetTraceDefaultIndex()
    {
      if (fixAttributesToIndex)
      {
        return this.dataSetList.Count % defaultTraceAttrib.Length;
      }

      int i = traceDefaultIndex;
      traceDefaultIndex++;
      if (traceDefaultIndex >= defaultTraceAttrib.Length)
      {
        traceDefaultIndex = 0;
      }

      return i;
    }

    /// <summary>
    /// Re-applies attribute set iSet to every data set recorded as using it. DoSetData and
    /// DoAddData record indexAttrib even when the DataSet already had attributes, so this can
    /// overwrite those too.
    /// </summary>
    protected void RefreshTraceAttrib(int iSet)
    {
      for (int i = 0; i < this.dataSetList.Count; i++)
      {
        DataSet ds = this.dataSetList[i];
        if (ds.indexAttrib == iSet)
        {
          ds.SetTraceAttributes(defaultTraceAttrib[iSet]);
        }
      }
    }

    public int GetTraceAttributeSet(int iDataSet)
    {
      return this.dataSetList[iDataSet].indexAttrib;
    }

    public void ClearData()
    {
      ClearData(true);
    }

    /// <summary>
    /// The wait loop polls every 10 ms until the paint flag drops, blocking the caller meanwhile;
    /// it logs only once, before waiting. Any exception inside is logged and swallowed, so callers
    /// cannot tell a failed clear from a successful one.
    /// </summary>
    public void ClearData(bool bRefresh)
    {
      // To avoid race condition, restrict to just one call at a time
      if (paintActive.Flag)
      {
        Log("paint active in ClearData");
      }
      while (paintActive.Flag)
      {
        Thread.Sleep(10);
      }
      try
      {
        for (int i = 0; i < dataSetList.Count; i++)
        {
          DataSet ds = dataSetList[i];

          if (null != ds.data)
          {
            ds.data = null;
          }
        }

        dataSetList.Clear();

        nextTrace = 0;

        ResetTraceDefaultIndex();

        // Rebuilds the trace order so it matches the now empty list.
        OrderTraces();

        // With the type cleared, the next SetData or AddData may bring data of any Data type.
        dataSetType = null;
        dataSetDimensions = 0;

        // With bRefresh false the plot is not reset, but DataChanged still runs, so listeners
        // still see a Clear.
        if (bRefresh)
        {
          ResetPlot();
        }

        DataChanged(DataChangeType.Clear);
      }
      catch (Exception ex)
      {
        Log("- - - - - - - - - -");
        Log("Exception caught during ClearData");
        Log(ex.ToString());
      }
    }

    public int DataSets
    {
      get
      {
        return this.dataSetList.Count;
      }
    }

    public void SetData(Data newData)
    {
      SetData(newData, null, null, null, Color.Empty, false);
    }

    public void SetData(Data newData, object oExtraCoord)
    {
      SetData(newData, oExtraCoord, null, null, Color.Empty, false);
    }

    public void SetData(Data newData, string strName, string strName2)
    {
      SetData(newData, null, strName, strName2, Color.Empty, false);
    }

    /// <summary>
    /// A null input, or a non-NullData input with no points, clears the plot instead of setting it.
    /// A NullData input passes even when it has no points. The request is built with updateOnly
    /// false, because DoSetData always replaces the whole list.
    /// </summary>
    public virtual void SetData(Data newData, object oExtraCoord, string strName, string strName2, Color colId, bool forceColId = false)
    {
      if ((null == newData) || ((!(newData is NullData)) && (newData.Points <= 0)))
      {
        ClearData(true);
        return;
      }

      // To avoid race condition, restrict to just one call at a time
      if (paintActive.Flag)
      {
        Log("paint active in SetData");
      }
      while (paintActive.Flag)
      {
        Thread.Sleep(10);
      }

      try
      {
        // Exceptions from DoSetData, including its own null-dataCtl check, are caught below and
        // only logged.
        dataCtl = new DataCtrl(newData, oExtraCoord, strName, strName2, colId, false, forceColId);
        this.DoSetData();
      }
      catch (Exception ex)
      {
        Log("- - - - - - - - - -");
        Log("Exception caught during SetData");
        Log(ex.ToString());
      }
    }

    /// <summary>
    /// Replaces the whole list with the single data set described by dataCtl. Callers reaching it
    /// directly, rather than through SetData, get the exception for a null dataCtl thrown at them.
    /// </summary>
    public void DoSetData()
    {
      if (null == this.dataCtl)
      {
        throw new Exception("Invalid dataCtl in DoSetData");
      }

      for (int i = 0; i < dataSetList.Count; i++)
      {
        DataSet ds = dataSetList[i];

        if (null != ds.data)
        {
          ds.data = null;
        }
      }

      dataSetList.Clear();

      nextTrace = 0;

      ResetTraceDefaultIndex();

      dataSetType = null;
      dataSetDimensions = 0;

      // take out any active overlays, since they reference existing datasets
      this.ClearActiveOverlays();

      // The same emptiness rule as in SetData, repeated for direct callers. An empty non-NullData
      // request leaves an empty plot but still resets it and raises DataChanged.
      if ((this.dataCtl.data.Points > 0) || (this.dataCtl.data is NullData))
      {
        string nm = dataCtl.name;

        string s = Resources.PlotControl_TraceLabel;

        // Unnamed traces get the trace label resource, a space and nextTrace; since nextTrace was
        // just reset, the first one ends with " 0".
        if ((null == nm) || (nm.Length <= 0))
        {
          nm = s + " " + nextTrace.ToString();
        }

        nextTrace++;

        DataSet ds = new DataSet(this.dataCtl.data, nm);
        ds.extraCoord = this.dataCtl.extCoord;

        if (null != dataCtl.name2 && dataCtl.name2.Length > 0) ds.name2 = dataCtl.name2;
        if (dataCtl.idColor != Color.Empty) ds.idColor = dataCtl.idColor;
        ds.useIdColorForLines = this.dataCtl.forceColId;

        // The list was just cleared and the round-robin position reset, so both modes yield 0
        // here.
        int i = GetTraceDefaultIndex();

        // Default attributes apply only when the DataSet has none, but indexAttrib is recorded
        // either way.
        if (null == ds.GetTraceAttributes())
        {
          ds.SetTraceAttributes(defaultTraceAttrib[i]);
        }

        ds.indexAttrib = i;

        dataSetList.Add(ds);

        // Runs after the Add so the new set takes part in the RPM average; DoAddData does not call
        // this.
        AdjustRPM();

        SynchronizeTransforms(ds);

        // NullData does not fix the data type, so dataSetType stays null and AddData later takes
        // the type from the first real data.
        if (!(ds.data is NullData))
        {
          dataSetType = ds.data.GetType();
          dataSetDimensions = ds.data.Dimensions;
        }

        if (null != cursorDisplay)
        {
          cursorDisplay.Dimensions = ds.data.Dimensions;
        }
      }

      // The trace order is rebuilt before the reset, then listeners and measurement overlays are
      // told about the new data, in that order.
      OrderTraces();

      ResetPlot();

      DataChanged(DataChangeType.Set);

      NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Data, null);
    }

    /// <summary>
    /// The base only counts the change and ignores the change type.
    /// </summary>
    protected virtual void DataChanged(DataChangeType type)
    {
      needPaint++;
    }


    public void AddData(Data newData)
    {
      AddData(newData, null, null, null, Color.Empty, false, false);
    }

    public virtual void AddData(Data newData, object oExtraCoord)
    {
      AddData(newData, oExtraCoord, null, null, Color.Empty, false, false);
    }

    public void AddData(Data newData, bool bUpdateOnly)
    {
      AddData(newData, null, null, null, Color.Empty, bUpdateOnly, false);
    }

    public virtual void AddData(Data newData, object oExtraCoord, bool bUpdateOnly)
    {
      AddData(newData, oExtraCoord, null, null, Color.Empty, bUpdateOnly, false);
    }

    public void AddData(Data newData, object oExtraCoord, string strName, string strName2, Color colId)
    {
      AddData(newData, oExtraCoord, strName, strName2, colId, false, false);
    }

    public void AddData(Data newData, string strName, string strName2)
    {
      AddData(newData, null, strName, strName2, Color.Empty, false, false);
    }

    public virtual void AddData(Data newData, string strName, string strName2, bool bUpdateOnly)
    {
      AddData(newData, null, strName, strName2, Color.Empty, bUpdateOnly, false);
    }

    /// <summary>
    /// Unlike SetData, an empty or null input here is silently ignored rather than clearing the
    /// plot. When the list is empty the call is handed to SetData, and bUpdateOnly is dropped
    /// there. The type check throws ArgumentException outside the try, so a type mismatch reaches
    /// the caller. Failures inside DoAddData are only logged.
    /// </summary>
    public virtual void AddData(Data newData, object oExtraCoord, string strName, string strName2, Color colId, bool bUpdateOnly, bool forceColId = false)
    {
      if ((null == newData) || ((!(newData is NullData)) && (newData.Points <= 0)))
      {
        return;
      }

      // To avoid race condition, restrict to just one call at a time
      if (paintActive.Flag)
      {
        Log("paint active in AddData");
      }
      while (paintActive.Flag)
      {
        Thread.Sleep(10);
      }

      if (this.dataSetList.Count <= 0)
      {
        SetData(newData, oExtraCoord, strName, strName2, colId, forceColId);
        return;
      }

      // Covers a list holding only NullData sets: the first real data then defines the type every
      // later addition must match.
      if ((null == this.dataSetType) && (!(newData is NullData)))
      {
        this.dataSetType = newData.GetType();
        this.dataSetDimensions = newData.Dimensions;
      }

      if (!(newData is NullData) && (newData.GetType() != this.dataSetType))
      {
        throw new ArgumentException("Specified data is not of Type = " + this.dataSetType.Name + ".", "newData");
      }

      try
      {
        dataCtl = new DataCtrl(newData, oExtraCoord, strName, strName2, colId, bUpdateOnly, forceColId);
        this.DoAddData();
      }
      catch (Exception ex)
      {
        Log("- - - - - - - - - -");
        Log("Exception caught during AddData");
        Log(ex.ToString());
      }
    }

    public virtual void SetDataPair(Data newData1, Data newData2)
    {
      SetDataPair(newData1, newData2, null, null, null);
    }

    /// <summary>
    /// The base does not support paired data; calling this without a subclass override throws
    /// NotSupportedException.
    /// </summary>
    public virtual void SetDataPair(Data newData1, Data newData2, object oExtraCoord, string strName, string strName2)
    {
      throw new NotSupportedException();
    }

    public virtual void AddDataPair(Data newData1, Data newData2, bool bUpdateOnly)
    {
      AddDataPair(newData1, newData2, null, null, null, bUpdateOnly);
    }

    public virtual void AddDataPair(Data newData1, Data newData2, object oExtraCoord, string strName, string strName2, bool bUpdateOnly)
    {
      throw new NotSupportedException();
    }

    public virtual bool AttributesByTraceIndex
    {
      get { return fixAttributesToIndex; }
      set { fixAttributesToIndex = value; }
    }

    /// <summary>
    /// Appends one data set from dataCtl without clearing overlays or resetting nextTrace.
    /// Numbering therefore continues: after SetData names a trace "… 0", the next unnamed added
    /// trace ends with " 1". It neither sets dataSetType, which AddData handles, nor recalculates
    /// RPM.
    /// </summary>
    public void DoAddData()
    {
      if (null == this.dataCtl)
      {
        throw new Exception("Invalid dataCtl in DoAddData");
      }

      string nm = dataCtl.name;
      string s = Resources.PlotControl_TraceLabel;

      if ((null == nm) || (nm.Length <= 0))
      {
        nm = s + " " + nextTrace.ToString();
      }

      nextTrace++;

      DataSet ds = new DataSet(this.dataCtl.data, nm);
      ds.extraCoord = this.dataCtl.extCoord;

      if (null != dataCtl.name2 && dataCtl.name2.Length > 0) ds.name2 = dataCtl.name2;
      if (dataCtl.idColor != Color.Empty) ds.idColor = dataCtl.idColor;
      ds.useIdColorForLines = this.dataCtl.forceColId;

      int i = GetTraceDefaultIndex();

      if (null == ds.GetTraceAttributes())
      {
        ds.SetTraceAttributes(defaultTraceAttrib[i]);
      }

      ds.indexAttrib = i;

      // Transforms are synced before the set enters the list, whereas DoSetData adds first.
      SynchronizeTransforms(ds);

      dataSetList.Add(ds);

      OrderTraces();

      // An update-only request keeps the current scaling with a plain redraw unless ForceRescale
      // was requested; every other case rescales.
      if (!this.forceRescale && this.dataCtl.updateOnly)
      {
        RefreshDisplay(LayoutChange.None);
      }
      else
      {
        ResetPlot();
      }

      DataChanged(DataChangeType.Add);

      NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Data, null);
    }

    public string GetTraceName(int iSet)
    {
      if ((iSet < 0) || (iSet >= this.dataSetList.Count))
      {
        throw new ArgumentException("Invalid data set index specified.", "iSet");
      }

      return this.dataSetList[iSet].name;
    }

    /// <summary>
    /// Acts on the first data set with that name only. It returns true when the name is found even
    /// if the hidden state was already as requested. It rescales only when the state changed and
    /// rescale is true, and raises no DataChanged.
    /// </summary>
    public bool HideDataSet(string name, bool hide, bool rescale)
    {
      bool success = false;

      // To avoid race condition, restrict to just one call at a time
      if (paintActive.Flag)
      {
        Log("paint active in HideData");
      }
      while (paintActive.Flag)
      {
        Thread.Sleep(10);
      }

      for (int i = 0; i < this.dataSetList.Count; i++)
      {
        DataSet ds = this.dataSetList[i];

        if (ds.name == name)
        {
          if (ds.hidden != hide)
          {
            ds.hidden = hide;

            if (rescale) ResetPlot();
          }

          success = true;
          break;
        }
      }

      return success;
    }

    /// <summary>
    /// Counts the data sets not flagged hidden.
    /// </summary>
    public int VisibleDataSets
    {
      get
      {
        int i = 0;

        for (int j = 0; j < this.dataSetList.Count; j++)
        {
          if (this.dataSetList[j].hidden == false) i++;
        }

        return i;
      }
    }

    public bool RemoveData(string name)
    {
      return RemoveData(name, false);
    }

    /// <summary>
    /// Removes the first data set with that name; others with the same name remain. It returns
    /// false when none matches or when an exception is caught and logged. dataSetType is not
    /// cleared even when the last set goes, but a later AddData on the empty list goes through
    /// SetData, which resets it.
    /// </summary>
    public bool RemoveData(string name, bool bUpdateOnly)
    {
      bool success = false;

      // To avoid race condition, restrict to just one call at a time
      if (paintActive.Flag)
      {
        Log("paint active in RemoveData");
      }
      while (paintActive.Flag)
      {
        Thread.Sleep(10);
      }

      try
      {
        for (int i = 0; i < this.dataSetList.Count; i++)
        {
          DataSet ds = this.dataSetList[i];

          if (ds.name == name)
          {
            if (null != ds.data)
            {
              ds.data = null;
            }

            dataSetList.RemoveAt(i);

            OrderTraces();

            if (bUpdateOnly)
            {
              RefreshDisplay(LayoutChange.None);
            }
            else
            {
              ResetPlot();
            }

            // Removing the last set is reported as a Clear, not a Remove.
            DataChangeType dct = (this.dataSetList.Count > 0) ? DataChangeType.Remove : DataChangeType.Clear;
            DataChanged(dct);

            NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Data, null);

            success = true;
            break;
          }
        }
      }
      catch (Exception ex)
      {
        Log("- - - - - - - - - -");
        Log("Exception caught during RemoveData");
        Log(ex.ToString());
      }

      return success;
    }

    /// <summary>
    /// Sets the flag only; it takes effect on the next DoAddData, UpdateData or AddDataPoint.
    /// </summary>
    public void ForceRescale()
    {
      this.forceRescale = true;
    }

    /// <summary>
    /// Swaps the data of an existing set in place, keeping its name and attributes. The new data
    /// must have exactly the type recorded in dataSetType. It then rescales only when forceRescale
    /// is set and otherwise just refreshes the data.
    /// </summary>
    public virtual void UpdateData(int iSet, Data newData)
    {
      if ((iSet < 0) || (iSet >= this.dataSetList.Count))
      {
        throw new ArgumentException("Invalid data set index specified.", "iSet");
      }

      DataSet ds = this.dataSetList[iSet];

      if (this.dataSetType != newData.GetType())
      {
        throw new ArgumentException("Specified data is not of Type = " + this.dataSetType.Name + ".", "newData");
      }

      if (null != ds.data)
      {
        ds.data = null;
      }

      ds.data = newData;

      SynchronizeTransforms(ds);

      if (forceRescale)
      {
        ResetPlot();
      }
      else
      {
        RefreshData();
      }
    }

    public virtual void UpdateDataPair(int iSet, Data newData1, Data newData2)
    {
      throw new NotSupportedException();
    }

    public void AddDataPoint(int iSet, object oX, object oY, object oZ)
    {
      this.AddDataPoint(iSet, oX, oY, oZ, 0, false);
    }
    public void AddDataPoint(int iSet, object oX, object oY, object oZ, bool updateOnly)
    {
      this.AddDataPoint(iSet, oX, oY, oZ, 0, updateOnly);
    }

    /// <summary>
    /// An out-of-range iSet is silently ignored here, while the overload with colIndex throws. On
    /// the update-only path each active axis slot i gets a full range covering data column
    /// axisDataIndex[i] across every data set, hidden ones included. For example, X limits of 0..10
    /// in one set and 2..15 in another give SetFullRange(0, 15).
    /// </summary>
    public virtual void AddDataPoint(int iSet, object oX, object oY, object oZ, int maxPoints, bool updateOnly)
    {
      if ((iSet < 0) || (iSet >= dataSetList.Count))
      {
        return;
      }

      DataSet ds = dataSetList[iSet];

      ds.data.AddPoint(oX, oY, oZ, maxPoints);

      // The non-short-circuit & gives the same result as && for two bools.
      if (!forceRescale & updateOnly)
      {
        object min, max;

        for (int i = 0; i < 3; i++)
        {
          if ((null != axis[i]) && (axis[i].Type != PlotAxis.None))
          {
            dataSetList[0].data.GetDataLimits(axisDataIndex[i], out min, out max);

            for (int j = 1; j < dataSetList.Count; j++)
            {
              object min2, max2;

              dataSetList[j].data.GetDataLimits(axisDataIndex[i], out min2, out max2);

              min = DrawingMath.LesserOf(min2, min);
              max = DrawingMath.GreaterOf(max2, max);
            }

            axis[i].SetFullRange(min, max, false);
          }
        }

        RefreshData();
      }
      else
      {
        ResetPlot();
      }
    }

    /// <summary>
    /// On the update-only path this takes limits only from data set iSet, and maps data column i to
    /// axis slot axisDataIndex[i], the reverse direction of the overload above. Axis slots are only
    /// tested for null, not for type None.
    /// </summary>
    public virtual void AddDataPoint(int iSet, object oX, object oY, object oZ, int maxPoints, int colIndex, bool updateOnly)
    {
      if ((iSet < 0) || (iSet >= dataSetList.Count))
      {
        throw new ArgumentException("Invalid data set index specified.", "iSet");
      }

      dataSetList[iSet].data.AddPoint(oX, oY, oZ, maxPoints, colIndex);

      if (!forceRescale & updateOnly)
      {
        object min, max;

        for (int i = 0; i < 3; i++)
        {
          if (null != axis[axisDataIndex[i]])
          {
            dataSetList[iSet].data.GetDataLimits(i, out min, out max);

            axis[axisDataIndex[i]].SetFullRange(min, max, false);
          }
        }

        RefreshData();
      }
      else
      {
        ResetPlot();
      }
    }

    public Data GetData(int iSet)
    {
      if ((iSet < 0) || (iSet >= dataSetList.Count))
      {
        throw new ArgumentException("Invalid data set index specified.", "iSet");
      }

      return dataSetList[iSet].data;
    }

    public DataSet GetDataSet(int iSet)
    {
      if ((iSet < 0) || (iSet >= dataSetList.Count))
      {
        throw new ArgumentException("Invalid data set index specified.", "iSet");
      }

      return dataSetList[iSet];
    }

    /// <summary>
    /// Returns the index of the first set with that name, or -1 when none matches.
    /// </summary>
    public int LocateDataSet(string name)
    {
      for (int i = 0; i < dataSetList.Count; i++)
      {
        if (dataSetList[i].name == name)
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Out-of-range indices read as 0.0 rather than throwing.
    /// </summary>
    public virtual double GetDataRPM(int iSet)
    {
      if ((iSet < 0) || (iSet >= dataSetList.Count))
      {
        return 0.0;
      }
      return dataSetList[iSet].data.RPM;
    }

    /// <summary>
    /// Setting one set's RPM recomputes the axis RPM from all sets, then rescales.
    /// </summary>
    public virtual void SetDataRPM(int iSet, double dRPM)
    {
      if ((iSet < 0) || (iSet >= dataSetList.Count))
      {
        throw new ArgumentException("Invalid data set index specified.", "iSet");
      }

      dataSetList[iSet].data.RPM = dRPM;

      this.AdjustRPM();
      this.ResetPlot();
    }

    /// <summary>
    /// Only axes whose runtime type is exactly FrequencyAxis or TimeAxis are collected, because the
    /// full names are compared. Derived axis types are therefore skipped. The mean, minimum and
    /// maximum RPM are taken over all data sets, but a single set with RPM of 0 or less resets all
    /// three to 0 and stops the scan. For example, RPMs of 1200 and 1800 give mean 1500, min 1200
    /// and max 1800.
    /// </summary>
    protected virtual void AdjustRPM()
    {
      ArrayList fa = new ArrayList();
      ArrayList ta = new ArrayList();

      for (int i = 0; i < 3; i++)
      {
        if (null == this.axis[i]) continue;
        string t = this.axis[i].GetType().FullName;

        if (t == typeof(FrequencyAxis).FullName) fa.Add(axis[i] as FrequencyAxis);
        else if (t == typeof(TimeAxis).FullName) ta.Add(axis[i] as TimeAxis);
      }

      if ((fa.Count > 0) || (ta.Count > 0))
      {
        double dRPM  = 0.0;
        double minRPM = double.MaxValue;
        double maxRPM = double.MinValue;
        double cRPM  = 0.0;

        for (int i = 0; i < dataSetList.Count; i++)
        {
          DataSet ds = dataSetList[i];
          if (ds.data.RPM > 0.0)
          {
            dRPM += ds.data.RPM;
            if ( ds.data.RPM < minRPM ) minRPM = ds.data.RPM;
            if ( ds.data.RPM > maxRPM ) maxRPM = ds.data.RPM;
            cRPM++;
          }
          else
          {
            dRPM = 0.0;
            minRPM = 0.0;
            maxRPM = 0.0;
            break;
          }
        }

        // cRPM is at least 1 whenever dRPM is positive, so this never divides by zero. With no
        // data sets the unchanged MaxValue/MinValue sentinels are what reach the axes.
        if ( dRPM > 0.0 ) dRPM /= cRPM;

        // Axes already at the mean RPM are left untouched.
        foreach (FrequencyAxis a in fa)
        {
          if ( a.RPM != dRPM ) a.AdjustRPM( minRPM, dRPM, maxRPM );
        }

        foreach (TimeAxis a in ta)
        {
          if ( a.RPM != dRPM ) a.AdjustRPM( minRPM, dRPM, maxRPM );
        }
      }
    }

    /// <summary>
    /// PolarAngle shares slot 0 with X and PolarRadius shares slot 1 with Y, so setting one
    /// replaces the other. The old axis is detached by clearing its Parent. A new axis is attached
    /// and given the axis type, the tick font and that slot's tick format. Passing null leaves the
    /// slot empty. The layout is redrawn in every case that does not throw.
    /// </summary>
    public virtual void SetAxis(PlotAxis axisID, Axis newAxis)
    {
      int aID;

      switch (axisID)
      {
        case PlotAxis.X:
          aID = 0;
          break;

        case PlotAxis.Y:
          aID = 1;
          break;

        case PlotAxis.Z:
          aID = 2;
          break;

        case PlotAxis.PolarAngle:
          aID = 0;
          break;

        case PlotAxis.PolarRadius:
          aID = 1;
          break;

        default:
          throw new ArgumentException("Invalid plot axis specified.", "axisId");
      }

      if (this.axis[aID] != null)
      {
        this.axis[aID].Parent = null;
        this.axis[aID] = null;
      }

      this.axis[aID] = newAxis;

      if (this.axis[aID] != null)
      {
        this.axis[aID].Parent = this;
        this.axis[aID].Type = axisID;
        this.axis[aID].TickFont = this.fntAxisTick;
        this.axis[aID].TickFormat = this.sAxisTickFormat[aID];
      }

      RefreshDisplay(LayoutChange.Layout);
    }

    /// <summary>
    /// Same slot mapping as SetAxis; any other PlotAxis value throws.
    /// </summary>
    protected virtual int GetAxisID(PlotAxis axisID)
    {
      int aID = -1;

      switch (axisID)
      {
        case PlotAxis.X:
          aID = 0;
          break;

        case PlotAxis.Y:
          aID = 1;
          break;

        case PlotAxis.Z:
          aID = 2;
          break;

        case PlotAxis.PolarAngle:
          aID = 0;
          break;

        case PlotAxis.PolarRadius:
          aID = 1;
          break;

        default:
          throw new ArgumentException("Invalid plot axis specified.", "axisId");
      }

      return aID;
    }

    public Axis GetAxis(PlotAxis axisID)
    {
      int aID = GetAxisID(axisID);

      return this.axis[aID];
    }

    /// <summary>
    /// Restores the identity mapping, so axis slot i reads data column i.
    /// </summary>
    public void ResetAxisDataIndex()
    {
      for (int i = 0; i < 3; i++)
      {
        axisDataIndex[i] = i;
      }
    }

    /// <summary>
    /// The three values must be a permutation of 0, 1 and 2. For example, (1, 0, 2) makes the X
    /// slot read data column 1 and the Y slot column 0. The duplicate check runs before the range
    /// check. Nothing is redrawn here.
    /// </summary>
    public void SetAxisDataIndex(int i0, int i1, int i2)
    {
      if ((i0 == i1) || (i0 == i2) || (i1 == i2))
      {
        throw new ArgumentException("Duplicate axis indices specified.");
      }

      if ((i0 < 0) || (i0 > 2) || (i1 < 0) || (i1 > 2) || (i2 < 0) || (i2 > 2))
      {
        throw new ArgumentException("Duplicate axis indices specified.", "i2");
      }

      axisDataIndex[0] = i0;
      axisDataIndex[1] = i1;
      axisDataIndex[2] = i2;
    }

    public void GetAxisDataIndex(out int i0, out int i1, out int i2)
    {
      i0 = axisDataIndex[0];
      i1 = axisDataIndex[1];
      i2 = axisDataIndex[2];
    }

    public virtual MeasurementOverlays CurrentMeasurementOverlays
    {
      get
      {
        return measurementOverlays;
      }
    }

    /// <summary>
    /// Flags are ORed in and the layout is recalculated.
    /// </summary>
    public virtual void EnableMeasurementOverlay(MeasurementOverlays overlays)
    {
      measurementOverlays |= overlays;
      RecalcLayout();
    }

    public virtual void DisableMeasurementOverlay(MeasurementOverlays overlays)
    {
      measurementOverlays &= ~overlays;
      RecalcLayout();
    }

    [Description("Flag of the active cursor.")]
    [Category("Appearance")]
    public PlotCursorFlagType CursorFlag
    {
      get
      {
        return this.actCursorFlag;
      }

      set
      {
        this.actCursorFlag = value;
        RefreshDisplay(LayoutChange.None);
      }
    }

    [Description("Flag of the reference cursor.")]
    [Category("Appearance")]
    public PlotCursorFlagType ReferenceCursorFlag
    {
      get
      {
        return this.refCursorFlag;
      }

      set
      {
        this.refCursorFlag = value;
        RefreshDisplay(LayoutChange.None);
      }
    }

    /// <summary>
    /// Sizes below 6 are ignored, but the display is still redrawn.
    /// </summary>
    public float CursorFlagSize
    {
      get
      {
        return _curFlagSize;
      }

      set
      {
        if (value >= 6.0f)
        {
          _curFlagSize = value;
        }

        RefreshDisplay(LayoutChange.None);
      }
    }

    /// <summary>
    /// Stored as a fraction of 0 to 1, so 75 becomes 0.75. Values outside 0 to 100 are ignored, yet
    /// the redraw still happens.
    /// </summary>
    [Description("Length of cursor lines as % of data area height.")]
    public int CursorLineLength
    {
      get
      {
        return (int)(100.0f * this.cursorLineLength);
      }
      set
      {
        if ((value >= 0) && (value <= 100))
        {
          this.cursorLineLength = (float)((float)value / 100.0f);
        }

        RefreshDisplay(LayoutChange.None);
      }
    }

    public bool CursorCrosshair
    {
      get
      {
        return this.cursorCrosshair;
      }

      // Redraws only when the value actually changes.
      set
      {
        if (this.cursorCrosshair != value)
        {
          this.cursorCrosshair = value;
          RefreshDisplay(LayoutChange.None);
        }
      }
    }

    [Description("Cursor Mode")]
    [Category("Plot")]
    public PlotCursorMode CursorMode
    {
      get
      {
        return this.modeCursors;
      }

      // All is rejected as an argument. Leaving Differential drops every cursor that has a
      // reference cursor.
      set
      {
        if (value == PlotCursorMode.All)
        {
          throw new ArgumentException("Invalid cursor mode specified.", "value");
        }

        // Switching to Off from any other mode clears all cursors first.
        if ((this.modeCursors != PlotCursorMode.Off) &&
            (value == PlotCursorMode.Off))
        {
          this.ClearCursors(false);
        }

        if ((this.modeCursors == PlotCursorMode.Differential) &&
            (value != PlotCursorMode.Differential))
        {
          for (int i = 0; i < cursorsList.Count; i++)
          {
            if (((Cursor)cursorsList[i]).Reference != null)
            {
              cursorsList.RemoveAt(i);
              // Stepping back keeps i on the element that shifted down into the removed slot, so
              // none is skipped.
              i--;
            }
          }
        }

        modeCursors = value;

        if (null != this.cursorDisplay)
        {
          cursorDisplay.CursorMode = this.modeCursors;
        }

        // The cursor display and the cursor traces are brought in line with the new mode before
        // the layout refresh.
        this.AdjustCursorTraces(false);

        RefreshDisplay(LayoutChange.Layout);
      }
    }

    [Description("Modes allowed for cursors")]
    [Category("Plot")]
    public PlotCursorMode AllowedCursorModes
    {
      get
      {
        return this.allowedCursorModes;
      }

      // When the current mode shares no bit with the new allowed set, the mode is forced to Off
      // through the CursorMode setter, which also clears the cursors.
      set
      {
        allowedCursorModes = value;

        if (null != this.cursorDisplay)
        {
          cursorDisplay.AllowedCursorModes = this.allowedCursorModes;
        }

        if ((this.modeCursors & this.allowedCursorModes) == 0)
        {
          this.CursorMode = PlotCursorMode.Off;

          if (null != this.cursorDisplay)
          {
            cursorDisplay.CursorMode = this.modeCursors;
          }
        }
      }
    }

    [Description("Mouse click cursor behavior")]
    [Category("Plot")]
    public PlotCursorSnapMode CursorSnapMode
    {
      get
      {
        return this.cursorSnapMode;
      }

      set
      {
        this.cursorSnapMode = value;
        // The snap flag is derived here, so it stays true for every snap mode except Off.
        this.bCursorSnap = (this.cursorSnapMode != PlotCursorSnapMode.Off);
      }
    }

    public bool MicroCursor
    {
      get
      {
        return this.bMicroCursor;
      }

      set
      {
        this.bMicroCursor = value;
      }
    }

    [Description("The number of (near) visible data points")]
    [Category("Plot")]
    public int VisiblePointCount
    {
      // Sums each set's nPointsList, hidden sets included.
      get
      {
        int c = 0;

        for (int i = 0; i < dataSetList.Count; i++)
        {
          c += dataSetList[i].nPointsList;
        }

        return c;
      }
    }

    public void VisiblePoints(int iSet, out int firstPt, out int lastPt)
    {
      if ((iSet < 0) || (iSet >= dataSetList.Count))
      {
        throw new ArgumentException("Invalid data set index specified.", "iSet");
      }

      DataSet ds = dataSetList[iSet];

      firstPt = ds.minVisPt;
      lastPt = ds.maxVisPt;
    }

    protected virtual int HighlightedTrace
    {
      get
      {
        // The base reports -1; a subclass may override it.
        return -1;
      }
    }

    public int AttributeSetCount
    {
      get
      {
        return this.defaultTraceAttrib.Length;
      }
    }

    public TraceAttributes GetAttributeSet(int iSet)
    {
      if ((iSet < 0) || (iSet >= this.defaultTraceAttrib.Length))
      {
        return null;
      }

      return this.defaultTraceAttrib[iSet];
    }

    /// <summary>
    /// An out-of-range index returns false without changes. Otherwise the slot is replaced, every
    /// trace recorded as using it takes the new attributes, and the data is refreshed.
    /// </summary>
    public bool SetAttributeSet(int iSet, TraceAttributes attrib)
    {
      if ((iSet < 0) || (iSet >= this.defaultTraceAttrib.Length))
      {
        return false;
      }

      this.defaultTraceAttrib[iSet] = attrib;

      RefreshTraceAttrib(iSet);

      RefreshData();

      return true;
    }

    /// <summary>
    /// Replaces the whole table and re-applies each slot to its traces. Traces whose indexAttrib is
    /// at or beyond the new length are not refreshed and keep their old attributes. Later default
    /// assignments use the new length.
    /// </summary>
    public void SetDefaultAttributes(TraceAttributes[] newDefaultAttrib)
    {
      this.defaultTraceAttrib = newDefaultAttrib;

      for (int i = 0; i < this.defaultTraceAttrib.Length; i++)
      {
        RefreshTraceAttrib(i);
      }

      RefreshData();
    }
  }
}
