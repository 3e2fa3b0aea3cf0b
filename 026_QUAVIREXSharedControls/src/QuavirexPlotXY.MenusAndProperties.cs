/*
 * Builds the right-click context menus for the plot's X and Y axes, handles the menu clicks that
 * switch an axis between display units, and exposes the plot's layout and cursor settings as
 * properties. Index 0 of the axis array is the X axis and index 1 is the Y axis. Each Prep method
 * clears the shared mnuRightClick menu, then adds sections for the axis. A section is added only
 * if the axis's CurrentContextMenuFeatures flags allow it, and the Log, Frequency and Time
 * sections also need the axis to be of the matching runtime type. Most property setters store the
 * new value, then call RefreshDisplay, passing LayoutChange.Layout when sizing may change and
 * LayoutChange.None when only drawing changes. GetAmplitudeAtScaled maps a displayed X value back
 * to data space, looks up the amplitude, and maps the result forward again.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls {
/// <summary>
/// Pan and zoom XY (2 axis) line plots.
/// </summary>

public partial class QuavirexPlotXY : QuavirexPlot {

   #region YAxis Value Click Delegates

   /// <summary>
   /// Menu handler for the Y axis Hz item. It does nothing if the Y axis is not a FrequencyAxis.
   /// Otherwise it switches the axis to Hz, passing true as the second argument of
   /// SetFrequencyDisplayUnits.
   /// </summary>
   protected void YFreqHz_Click(object sender, System.EventArgs e) {
      FrequencyAxis yaxis = YAxis as FrequencyAxis;

      // The unit test skips the call when Hz is already shown, so clicking the checked item again
      // changes nothing.
      if ((yaxis != null) && (yaxis.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Hz)) {
         // Just adjust the axis option.
         yaxis.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Hz, true);
      }
   }

   /// <summary>
   /// Same pattern as the Hz handler, but it switches a Y FrequencyAxis to Cpm.
   /// </summary>
   protected void YFreqCpm_Click(object sender, System.EventArgs e) {
      FrequencyAxis yaxis = YAxis as FrequencyAxis;

      if ((yaxis != null) && (yaxis.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Cpm)) {
         // Just adjust the axis option.
         yaxis.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Cpm, true);
      }
   }

   /// <summary>
   /// Same pattern again, switching to Orders. The menu enables this item only when the axis RPM is
   /// above zero.
   /// </summary>
   protected void YFreqOrders_Click(object sender, System.EventArgs e) {
      FrequencyAxis yaxis = YAxis as FrequencyAxis;

      if ((yaxis != null) && (yaxis.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Orders)) {
         // Just adjust the axis option.
         yaxis.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Orders, true);
      }
   }

   #endregion

   #region XAxis Value Click Delegates

   /// <summary>
   /// Switches an X TimeAxis to seconds. It is ignored when the X axis is not a TimeAxis or already
   /// shows seconds.
   /// </summary>
   protected void XTimeSec_Click(object sender, System.EventArgs e) {
      TimeAxis xaxis = XAxis as TimeAxis;

      if ((xaxis != null) && (xaxis.TimeDisplay != TimeAxis.TimeUnits.Seconds)) {
         // Just adjust the axis option.
         xaxis.SetTimeDisplayUnits(TimeAxis.TimeUnits.Seconds, true);
      }
   }

   /// <summary>
   /// Switches an X TimeAxis to rotations. The menu enables this item only when the axis RPM is
   /// above zero.
   /// </summary>
   protected void XTimeRots_Click(object sender, System.EventArgs e) {
      TimeAxis xaxis = XAxis as TimeAxis;

      if ((xaxis != null) && (xaxis.TimeDisplay != TimeAxis.TimeUnits.Rotations)) {
         // Just adjust the axis option.
         xaxis.SetTimeDisplayUnits(TimeAxis.TimeUnits.Rotations, true);
      }
   }

   #endregion

   #region YAxis Value Click Delegates

   /// <summary>
   /// Y axis counterpart of the X seconds handler; it acts only on a TimeAxis that is not already
   /// in seconds.
   /// </summary>
   protected void YTimeSec_Click(object sender, System.EventArgs e) {
      TimeAxis yaxis = YAxis as TimeAxis;

      if ((yaxis != null) && (yaxis.TimeDisplay != TimeAxis.TimeUnits.Seconds)) {
         // Just adjust the axis option.
         yaxis.SetTimeDisplayUnits(TimeAxis.TimeUnits.Seconds, true);
      }
   }

   /// <summary>
   /// Y axis counterpart of the X rotations handler.
   /// </summary>
   protected void YTimeRots_Click(object sender, System.EventArgs e) {
      TimeAxis yaxis = YAxis as TimeAxis;

      if ((yaxis != null) && (yaxis.TimeDisplay != TimeAxis.TimeUnits.Rotations)) {
         // Just adjust the axis option.
         yaxis.SetTimeDisplayUnits(TimeAxis.TimeUnits.Rotations, true);
      }
   }

   #endregion

   /// <summary>
   /// Both axis menu builders read this flag to decide whether to add an Autoscale item. The setter
   /// does not refresh anything, so a change shows up the next time a menu is built.
   /// </summary>
   public bool CanAutoscaleAxes {
      get {
         return bCanAutoscaleAxes;
      }
      set {
         bCanAutoscaleAxes = value;
      }
   }

   /// <summary>
   /// Rebuilds the context menu for the Y axis (axis[1]) in a fixed order: zoom/pan, then
   /// log/decibel, then frequency units, then time units. Before each later section, a separator is
   /// added only if the menu already has items. So a menu that holds only one section never starts
   /// with a separator.
   /// </summary>
   protected virtual void PrepMenuRtClkYAxis() {
      // Clear any existing menu items.
      mnuRightClick.Items.Clear();

      // Check axis features.
      Axis.ContextMenuFeatures features = axis[1].CurrentContextMenuFeatures;

      // Add common axis items (most axes).
      if ((features & Axis.ContextMenuFeatures.ZoomPan) != 0) {
         // The menu was cleared just above, so this adds no separator in front of the first
         // section.
         if (mnuRightClick.Items.Count > 0) {
            mnuRightClick.Items.Add("-");
         }

         // The display text comes from the ZoomInPlus entry while the Name key comes from ZoomIn.
         // Any code that looks this item up by key must use ZoomIn.
         System.Windows.Forms.ToolStripMenuItem itemZoomIn = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.ZoomInPlus), null, new System.EventHandler(YAxisZoomIn_Click));
         itemZoomIn.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.ZoomIn);
         // Disabled only when zoom/pan limits apply and the axis is already at its minimum range.
         // If LimitZoomPan is false, the item is always enabled.
         itemZoomIn.Enabled = !(axis[1].LimitZoomPan && axis[1].AtMinRange);
         mnuRightClick.Items.Add(itemZoomIn);

         System.Windows.Forms.ToolStripMenuItem itemZoomOut = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.ZoomOutMinus), null, new System.EventHandler(YAxisZoomOut_Click));
         itemZoomOut.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.ZoomOut);
         // Disabled only when limits apply and the axis already shows its full range, because
         // zooming out further is not allowed.
         itemZoomOut.Enabled = !(axis[1].LimitZoomPan && axis[1].AtFullRange);
         mnuRightClick.Items.Add(itemZoomOut);

         // Pan Up and Pan Down appear only if Y panning is allowed. Each is disabled at its own
         // end of the pan range when limits apply.
         if (bCanPanYAxis) {
            mnuRightClick.Items.Add("-");

            System.Windows.Forms.ToolStripMenuItem itemPanUp = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.PanUp), null, new System.EventHandler(YAxisPanUp_Click));
            itemPanUp.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.PanUp);
            itemPanUp.Enabled = !(axis[1].LimitZoomPan && axis[1].AtPanMax);
            mnuRightClick.Items.Add(itemPanUp);

            System.Windows.Forms.ToolStripMenuItem itemPanDown = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.PanDown), null, new System.EventHandler(YAxisPanDown_Click));
            itemPanDown.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.PanDown);
            itemPanDown.Enabled = !(axis[1].LimitZoomPan && axis[1].AtPanMin);
            mnuRightClick.Items.Add(itemPanDown);
         }

         // This check sits inside the ZoomPan branch, so Autoscale never appears on an axis that
         // lacks the ZoomPan feature.
         if (bCanAutoscaleAxes) {
            // Add autoscale menu item.
            mnuRightClick.Items.Add("-");
            System.Windows.Forms.ToolStripMenuItem itemAutoscale = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Autoscale), null, new System.EventHandler(YAutoscale_Click));
            itemAutoscale.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Autoscale);
            itemAutoscale.Enabled = true;
            mnuRightClick.Items.Add(itemAutoscale);
         }
      }

      // See if axis is a log axis.
      PositiveAxis logAxis = axis[1] as PositiveAxis;

      // The log section needs both a PositiveAxis and the Log feature flag. It adds Log and
      // Decibel check items, with checks taken from the axis's LogDisplay and DecibelDisplay.
      if (logAxis != null) {
         if ((features & Axis.ContextMenuFeatures.Log) != 0) {
            if (mnuRightClick.Items.Count > 0) {
               mnuRightClick.Items.Add("-");
            }

            if ((features & Axis.ContextMenuFeatures.Log) != 0) {
               System.Windows.Forms.ToolStripMenuItem itemLog = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Log), null, new System.EventHandler(YLogDisplay_Click));
               itemLog.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Log);
               itemLog.Checked = logAxis.LogDisplay;
               itemLog.Enabled = (logAxis != null);
               mnuRightClick.Items.Add(itemLog);
            }

            if ((features & Axis.ContextMenuFeatures.Log) != 0) {
               System.Windows.Forms.ToolStripMenuItem itemDecibel = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Decibel), null, new System.EventHandler(YDecibelDisplay_Click));
               itemDecibel.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Decibel);
               itemDecibel.Checked = logAxis.DecibelDisplay;
               itemDecibel.Enabled = (logAxis != null);
               mnuRightClick.Items.Add(itemDecibel);
            }
         }
      }

      // See if axis is a frequency axis.
      FrequencyAxis freqAxis = axis[1] as FrequencyAxis;

      // The frequency section needs both a FrequencyAxis and the Frequency feature flag. It adds
      // three check items: Hz, Cpm and Orders.
      if (freqAxis != null) {
         if ((features & Axis.ContextMenuFeatures.Frequency) != 0) {
            if (mnuRightClick.Items.Count > 0) {
               mnuRightClick.Items.Add("-");
            }

            DataTransforms transforms;
            double[] transformArgs;
            // Check states come from the transform flags the axis reports, not from its
            // FrequencyDisplay property. transformArgs is fetched but not used.
            freqAxis.GetTransforms(out transforms, out transformArgs);

            System.Windows.Forms.ToolStripMenuItem itemHz = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Hz), null, new System.EventHandler(YFreqHz_Click));
            itemHz.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Hz);
            // Hz counts as the active unit when neither conversion flag is set. For example, if
            // transforms holds only HzToCpm, Hz is unchecked, Cpm is checked and Orders is
            // unchecked.
            itemHz.Checked = ((transforms & (DataTransforms.HzToOrders | DataTransforms.HzToCpm)) == 0);
            itemHz.Enabled = true;
            mnuRightClick.Items.Add(itemHz);

            System.Windows.Forms.ToolStripMenuItem itemCpm = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Cpm), null, new System.EventHandler(YFreqCpm_Click));
            itemCpm.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Cpm);
            itemCpm.Checked = ((transforms & DataTransforms.HzToCpm) != 0);
            itemCpm.Enabled = true;
            mnuRightClick.Items.Add(itemCpm);

            System.Windows.Forms.ToolStripMenuItem itemOrders = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Orders), null, new System.EventHandler(YFreqOrders_Click));
            itemOrders.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Orders);
            itemOrders.Checked = ((transforms & DataTransforms.HzToOrders) != 0);
            // Orders conversion needs a running speed. With RPM at 0.0 or below, the item is shown
            // but greyed out.
            itemOrders.Enabled = (freqAxis.RPM > 0.0);
            mnuRightClick.Items.Add(itemOrders);
         }
      }

      // See if axis is a time axis.
      TimeAxis timeAxis = axis[1] as TimeAxis;

      // The time section needs both a TimeAxis and the Time feature flag. Seconds is checked when
      // SecToRot is clear, and Rotations is checked when it is set.
      if (timeAxis != null) {
         if ((features & Axis.ContextMenuFeatures.Time) != 0) {
            if (mnuRightClick.Items.Count > 0) {
               mnuRightClick.Items.Add("-");
            }

            DataTransforms transforms;
            double[] transformArgs;
            timeAxis.GetTransforms(out transforms, out transformArgs);

            System.Windows.Forms.ToolStripMenuItem itemSeconds = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Seconds), null, new System.EventHandler(YTimeSec_Click));
            itemSeconds.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Seconds);
            itemSeconds.Checked = ((transforms & DataTransforms.SecToRot) == 0);
            itemSeconds.Enabled = true;
            mnuRightClick.Items.Add(itemSeconds);

            System.Windows.Forms.ToolStripMenuItem itemRotations = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Rotations), null, new System.EventHandler(YTimeRots_Click));
            itemRotations.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Rotations);
            itemRotations.Checked = ((transforms & DataTransforms.SecToRot) != 0);
            // Like Orders, Rotations is disabled unless the axis RPM is above zero.
            itemRotations.Enabled = (timeAxis.RPM > 0.0);
            mnuRightClick.Items.Add(itemRotations);
         }
      }
   }

   /// <summary>
   /// Hook for derived classes to add Y axis items after the Prep step. This version reads the
   /// feature flags but adds nothing.
   /// </summary>
   protected virtual void AppendMenuRtClkYAxis() {
      // Check axis features.
      Axis.ContextMenuFeatures features = axis[1].CurrentContextMenuFeatures;
   }

   /// <summary>
   /// Builds the X axis (axis[0]) menu. It differs from the Y axis menu in three ways: zoom items
   /// use the plain ZoomIn/ZoomOut text, the pan items are always added, and the log section has no
   /// Decibel item.
   /// </summary>
   protected virtual void PrepMenuRtClkXAxis() {
      // Clear any existing menu items.
      mnuRightClick.Items.Clear();

      // Check axis features.
      Axis.ContextMenuFeatures features = axis[0].CurrentContextMenuFeatures;

      // Add common axis items (most axes).
      if ((features & Axis.ContextMenuFeatures.ZoomPan) != 0) {
         if (mnuRightClick.Items.Count > 0) {
            mnuRightClick.Items.Add("-");
         }

         System.Windows.Forms.ToolStripMenuItem itemZoomIn = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.ZoomIn), null, new System.EventHandler(XAxisZoomIn_Click));
         itemZoomIn.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.ZoomIn);
         itemZoomIn.Enabled = !(axis[0].LimitZoomPan && axis[0].AtMinRange);
         mnuRightClick.Items.Add(itemZoomIn);

         System.Windows.Forms.ToolStripMenuItem itemZoomOut = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.ZoomOut), null, new System.EventHandler(XAxisZoomOut_Click));
         itemZoomOut.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.ZoomOut);
         itemZoomOut.Enabled = !(axis[0].LimitZoomPan && axis[0].AtFullRange);
         mnuRightClick.Items.Add(itemZoomOut);

         // This separator is unconditional because the two zoom items were just added.
         mnuRightClick.Items.Add("-");

         // Pan right uses the PanUp text, key and handler, and pan left uses PanDown. The X axis
         // reuses the Y axis entries for its pan direction.
         System.Windows.Forms.ToolStripMenuItem itemPanRight = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.PanUp), null, new System.EventHandler(XAxisPanUp_Click));
         itemPanRight.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.PanUp);
         System.Windows.Forms.ToolStripMenuItem itemPanLeft = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.PanDown), null, new System.EventHandler(XAxisPanDown_Click));
         itemPanLeft.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.PanDown);
         // With limits on and the full range shown, there is nothing to pan to, so both directions
         // are disabled. Otherwise each direction is disabled only at its own end of the pan
         // range.
         if (axis[0].LimitZoomPan && axis[0].AtFullRange) {
            itemPanRight.Enabled = false;
            itemPanLeft.Enabled = false;
         } else {
            itemPanLeft.Enabled = !(axis[0].LimitZoomPan && axis[0].AtPanMin);
            itemPanRight.Enabled = !(axis[0].LimitZoomPan && axis[0].AtPanMax);
         }
         mnuRightClick.Items.Add(itemPanRight);
         mnuRightClick.Items.Add(itemPanLeft);

         // As on the Y axis, Autoscale is offered only inside the ZoomPan branch and only when
         // CanAutoscaleAxes is true.
         if (bCanAutoscaleAxes) {
            // Add autoscale menu item.
            mnuRightClick.Items.Add("-");
            System.Windows.Forms.ToolStripMenuItem itemAutoscale = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Autoscale), null, new System.EventHandler(XAutoscale_Click));
            itemAutoscale.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Autoscale);
            itemAutoscale.Enabled = true;
            mnuRightClick.Items.Add(itemAutoscale);
         }
      }

      // See if axis is a log axis.
      PositiveAxis logAxis = axis[0] as PositiveAxis;

      if (logAxis != null) {
         if ((features & Axis.ContextMenuFeatures.Log) != 0) {
            if (mnuRightClick.Items.Count > 0) {
               mnuRightClick.Items.Add("-");
            }

            // The X log section holds just the Log check item, checked from LogDisplay.
            System.Windows.Forms.ToolStripMenuItem itemLog = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Log), null, new System.EventHandler(XLogDisplay_Click));
            itemLog.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Log);
            itemLog.Checked = logAxis.LogDisplay;
            itemLog.Enabled = (logAxis != null);
            mnuRightClick.Items.Add(itemLog);
         }
      }

      // See if axis is a frequency axis.
      FrequencyAxis freqAxis = axis[0] as FrequencyAxis;

      if (freqAxis != null) {
         if ((features & Axis.ContextMenuFeatures.Frequency) != 0) {
            if (mnuRightClick.Items.Count > 0) {
               mnuRightClick.Items.Add("-");
            }

            DataTransforms transforms;
            double[] transformArgs;
            freqAxis.GetTransforms(out transforms, out transformArgs);

            System.Windows.Forms.ToolStripMenuItem itemHz = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Hz), null, new System.EventHandler(XFreqHz_Click));
            itemHz.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Hz);
            // Same rule as on the Y axis: Hz is checked when neither HzToOrders nor HzToCpm is
            // active.
            itemHz.Checked = ((transforms & (DataTransforms.HzToOrders | DataTransforms.HzToCpm)) == 0);
            itemHz.Enabled = true;
            mnuRightClick.Items.Add(itemHz);

            System.Windows.Forms.ToolStripMenuItem itemCpm = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Cpm), null, new System.EventHandler(XFreqCpm_Click));
            itemCpm.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Cpm);
            itemCpm.Checked = ((transforms & DataTransforms.HzToCpm) != 0);
            itemCpm.Enabled = true;
            mnuRightClick.Items.Add(itemCpm);

            System.Windows.Forms.ToolStripMenuItem itemOrders = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Orders), null, new System.EventHandler(XFreqOrders_Click));
            itemOrders.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Orders);
            itemOrders.Checked = ((transforms & DataTransforms.HzToOrders) != 0);
            // Orders stays disabled until the X frequency axis has a positive RPM.
            itemOrders.Enabled = (freqAxis.RPM > 0.0);
            mnuRightClick.Items.Add(itemOrders);
         }
      }

      // See if axis is a time axis.
      TimeAxis timeAxis = axis[0] as TimeAxis;

      if (timeAxis != null) {
         if ((features & Axis.ContextMenuFeatures.Time) != 0) {
            if (mnuRightClick.Items.Count > 0) {
               mnuRightClick.Items.Add("-");
            }

            DataTransforms transforms;
            double[] transformArgs;
            timeAxis.GetTransforms(out transforms, out transformArgs);

            System.Windows.Forms.ToolStripMenuItem itemSeconds = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Seconds), null, new System.EventHandler(XTimeSec_Click));
            itemSeconds.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Seconds);
            // Seconds and Rotations are decided by the single SecToRot flag, so exactly one of
            // them is checked.
            itemSeconds.Checked = ((transforms & DataTransforms.SecToRot) == 0);
            itemSeconds.Enabled = true;
            mnuRightClick.Items.Add(itemSeconds);

            System.Windows.Forms.ToolStripMenuItem itemRotations = new System.Windows.Forms.ToolStripMenuItem(QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Rotations), null, new System.EventHandler(XTimeRots_Click));
            itemRotations.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Rotations);
            itemRotations.Checked = ((transforms & DataTransforms.SecToRot) != 0);
            itemRotations.Enabled = (timeAxis.RPM > 0.0);
            mnuRightClick.Items.Add(itemRotations);
         }
      }
   }

   /// <summary>
   /// Hook for derived classes to add X axis items. It reads the feature flags but adds nothing
   /// here.
   /// </summary>
   protected virtual void AppendMenuRtClkXAxis() {
      // Check axis features.
      Axis.ContextMenuFeatures features = axis[0].CurrentContextMenuFeatures;
   }

   /// <summary>
   /// Clears the shared menu for a right-click on the plot body. Derived classes can override this
   /// to add items.
   /// </summary>
   protected virtual void PrepMenuRtClkBody() {
      // Clear any existing menu items.
      mnuRightClick.Items.Clear();
   }

   /// <summary>
   /// Reads CurrentBodyContextMenuFeatures but adds no items. It is a hook for subclasses.
   /// </summary>
   protected virtual void AppendMenuRtClkBody() {
      // Check operation features.
      var features = CurrentBodyContextMenuFeatures;
   }

   /// <summary>
   /// Clears the shared menu for a right-click on the overlay pane. Items come only from overrides.
   /// </summary>
   protected virtual void PrepMenuRtClkOvlyPane() {
      // Clear any existing menu items.
      mnuRightClick.Items.Clear();
   }

   /// <summary>
   /// Empty hook for adding overlay pane items.
   /// </summary>
   protected virtual void AppendMenuRtClkOvlyPane() {
   }

   /// <summary>
   /// Every assignment triggers a layout refresh, even when the value does not change, because
   /// showing the legend changes the space left for the plot.
   /// </summary>
   public bool ShowLegend {
      get {
         return bShowLegend;
      }
      set {
         bShowLegend = value;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// Any int is stored without checks, and the layout is then recomputed.
   /// </summary>
   public int DataSetsPerLegendItem {
      get {
         return nLegendDatSets;
      }
      set {
         nLegendDatSets = value;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// Setting this label also rebuilds the cached line array and line count that layout uses to
   /// size the X axis label area.
   /// </summary>
   [Description("The label for the x (horizontal) axis")]
   [Category("Plot")]
   public string XAxisLabel {
      get {
         return sXAxisLabel;
      }
      set {
         // A null or empty value clears the label, sets the cached lines to null and the count to
         // 0. The length check runs before trimming, so an all-whitespace value becomes an empty
         // string with one empty line.
         if ((value != null) && (value.Length > 0)) {
            // Split the title into lines.
            char[] split = { '\r' };
            // Only '\r' splits lines. For example, "Speed\r\nrpm" yields two lines, "Speed" and
            // "\nrpm", so nXAxisLabelLines becomes 2.
            sXAxisLabel = value.Trim();
            linesXAxisLabel = sXAxisLabel.Split(split);
            nXAxisLabelLines = linesXAxisLabel.Length;
         } else {
            sXAxisLabel = string.Empty;
            linesXAxisLabel = null;
            nXAxisLabelLines = 0;
         }
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// Y axis twin of XAxisLabel. It trims the value, splits it on '\r', and caches the lines and
   /// count for layout.
   /// </summary>
   [Description("The label for the y (vertical) axis")]
   [Category("Plot")]
   public string YAxisLabel {
      get {
         return sYAxisLabel;
      }
      set {
         if ((value != null) && (value.Length > 0)) {
            // Split the title into lines.
            char[] split = { '\r' };
            sYAxisLabel = value.Trim();
            linesYAxisLabel = sYAxisLabel.Split(split);
            nYAxisLabelLines = linesYAxisLabel.Length;
         } else {
            sYAxisLabel = string.Empty;
            linesYAxisLabel = null;
            nYAxisLabelLines = 0;
         }
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// Visibility flags for the axes and their tick labels change the space the plot reserves, so
   /// each setter asks for a layout refresh.
   /// </summary>
   [Description("Display the x (horizontal) axis")]
   [Category("Plot")]
   public bool ShowXAxis {
      get {
         return bShowXAxis;
      }
      set {
         bShowXAxis = value;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   [Description("Display the y (vertical) axis")]
   [Category("Plot")]
   public bool ShowYAxis {
      get {
         return bShowYAxis;
      }
      set {
         bShowYAxis = value;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   [Description("Display tick mark labels on the x (horizontal) axis")]
   [Category("Plot")]
   public bool ShowXAxisTickLabels {
      get {
         return bShowXAxisTickLabels;
      }
      set {
         bShowXAxisTickLabels = value;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   [Description("Display tick mark labels on the y (vertical) axis")]
   [Category("Plot")]
   public bool ShowYAxisTickLabels {
      get {
         return bShowYAxisTickLabels;
      }
      set {
         bShowYAxisTickLabels = value;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// Measures a label in the axis label font using a Graphics created from this control for the
   /// call, then disposes it. Null or empty input returns 0 without creating a Graphics.
   /// </summary>
   public float GetLabelStringWidth(string label) {
      float fWidth = 0.0f;

      // Validate parameters.
      if ((label != null) && (label.Length > 0)) {
         // Get the panel graphics context.
         Graphics gh = this.CreateGraphics();

         fWidth = gh.MeasureString(label, fntAxisLabel).Width;

         gh.Dispose();
      }

      return fWidth;
   }

   /// <summary>
   /// Height counterpart of GetLabelStringWidth, with the same font, the same temporary Graphics
   /// and 0 for null or empty input.
   /// </summary>
   public float GetLabelStringHeight(string label) {
      float fHeight = 0.0f;

      // Validate parameters.
      if ((label != null) && (label.Length > 0)) {
         // Get the panel graphics context.
         Graphics gh = this.CreateGraphics();

         fHeight = gh.MeasureString(label, fntAxisLabel).Height;

         gh.Dispose();
      }

      return fHeight;
   }

   /// <summary>
   /// Returns both dimensions from a single MeasureString call. Null or empty input returns
   /// SizeF.Empty.
   /// </summary>
   public SizeF GetLabelStringSize(string label) {
      SizeF size = System.Drawing.SizeF.Empty;

      // Validate parameters.
      if ((label != null) && (label.Length > 0)) {
         // Get the panel graphics context.
         Graphics gh = this.CreateGraphics();

         size = gh.MeasureString(label, fntAxisLabel);

         gh.Dispose();
      }

      return size;
   }

   /// <summary>
   /// Virtual so that subclasses can extend how shared scaling is applied. The base setter stores
   /// the flag and recomputes the layout.
   /// </summary>
   [Description("Make all axis scale together")]
   [Category("Plot")]
   public virtual bool AxesScaleTogether {
      get {
         return bAxesScaleTogether;
      }
      set {
         bAxesScaleTogether = value;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// Sets the Y axis PerpendicularTicks to the inverse of this flag: true gives text parallel to
   /// the vertical axis, so the ticks are not perpendicular.
   /// </summary>
   [Description("The orientation of tick mark labels on the y (vertical) axis.  True causes text to be drawn parallel to the axis.")]
   [Category("Plot")]
   public bool YAxisTickLabelsVertical {
      get {
         return bYTickLabelVert;
      }
      set {
         bYTickLabelVert = value;
         axis[1].PerpendicularTicks = !bYTickLabelVert;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// Unlike the Y axis, true here maps straight to PerpendicularTicks = true, because vertical
   /// text runs across the horizontal axis.
   /// </summary>
   [Description("The orientation of tick mark labels on the x (horizontal) axis.  True causes text to be drawn perpendicular to the axis.")]
   [Category("Plot")]
   public bool XAxisTickLabelsVertical {
      get {
         return bXTickLabelVert;
      }
      set {
         bXTickLabelVert = value;
         axis[0].PerpendicularTicks = bXTickLabelVert;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// This harmonic cursor setting asks for a layout refresh; the other harmonic and sideband
   /// cursor settings below pass LayoutChange.None.
   /// </summary>
   [Description("Use reference cursor for harmonic cursor period. (Non-frequency plots only.)")]
   [Category("Plot")]
   public bool HarmonicCursorUseReference {
      get {
         return harmUseRefCursor;
      }
      set {
         harmUseRefCursor = value;
         RefreshDisplay(LayoutChange.Layout);
      }
   }

   /// <summary>
   /// Stored as a plain object with no type or range check; a redraw follows.
   /// </summary>
   [Description("Period for harmonic cursors. (Non-frequency plots only.)")]
   [Category("Plot")]
   public object HarmonicCursorPeriod {
      get {
         return harmCurPeriod;
      }
      set {
         harmCurPeriod = value;
         RefreshDisplay(LayoutChange.None);
      }
   }

   [Description("The color of harmonic cursors.")]
   [Category("Plot")]
   public Color HarmonicCursorColor {
      get {
         return colHarmCursor;
      }
      set {
         colHarmCursor = value;
         RefreshDisplay(LayoutChange.None);
      }
   }

   [Description("Track data points with harmonic cursors.")]
   [Category("Plot")]
   public bool HarmonicCursorTrackData {
      get {
         return harmCurTrackData;
      }
      set {
         harmCurTrackData = value;
         RefreshDisplay(LayoutChange.None);
      }
   }

   /// <summary>
   /// Negative values are ignored, but a redraw still happens. For example, setting -2 keeps the
   /// old count and refreshes.
   /// </summary>
   [Description("The number of harmonic cursors displayed.")]
   [Category("Plot")]
   public int HarmonicCursorCount {
      get {
         return harmCurCount;
      }
      set {
         if (value >= 0) {
            harmCurCount = value;
         }
         RefreshDisplay(LayoutChange.None);
      }
   }

   /// <summary>
   /// Stored as a fraction: 75 becomes 0.75f. The getter multiplies by 100 and truncates to int.
   /// Values outside 0..100 leave the fraction unchanged, but a redraw still happens.
   /// </summary>
   [Description("Height decay of harmonic cursors as % of previous cursor.")]
   [Category("Plot")]
   public int HarmonicCursorDecay {
      get {
         return (int)(100.0f * harmCurStepHt);
      }
      set {
         if ((value >= 0) && (value <= 100)) {
            harmCurStepHt = (float)value / 100.0f;
         }
         RefreshDisplay(LayoutChange.None);
      }
   }
   /// <summary>
   /// Sideband cursor settings follow the same store-and-redraw pattern as the harmonic ones, with
   /// no layout change.
   /// </summary>
   [Description("The color of sideband cursors.")]
   [Category("Plot")]
   public Color SidebandCursorColor {
      get {
         return colSideCursor;
      }
      set {
         colSideCursor = value;
         RefreshDisplay(LayoutChange.None);
      }
   }

   [Description("Track data points with sideband cursors.")]
   [Category("Plot")]
   public bool SidebandCursorTrackData {
      get {
         return sideCurTrackData;
      }
      set {
         sideCurTrackData = value;
         RefreshDisplay(LayoutChange.None);
      }
   }

   /// <summary>
   /// Like HarmonicCursorCount, a negative value is ignored while the redraw still runs.
   /// </summary>
   [Description("The number of sideband cursors displayed.")]
   [Category("Plot")]
   public int SidebandCursorCount {
      get {
         return sideCurCount;
      }
      set {
         if (value >= 0) {
            sideCurCount = value;
         }
         RefreshDisplay(LayoutChange.None);
      }
   }

   /// <summary>
   /// Same percent-to-fraction rule as HarmonicCursorDecay: for example, 50 is stored as 0.5f, and
   /// values outside 0..100 are ignored.
   /// </summary>
   [Description("Height decay of sideband cursors as % of previous cursor.")]
   [Category("Plot")]
   public int SidebandCursorDecay {
      get {
         return (int)(100.0f * sideCurStepHt);
      }
      set {
         if ((value >= 0) && (value <= 100)) {
            sideCurStepHt = (float)value / 100.0f;
         }
         RefreshDisplay(LayoutChange.None);
      }
   }

   /// <summary>
   /// Any PlotCursorFlagType value is accepted; only a redraw follows.
   /// </summary>
   [Description("Flag of harmonic cursors.")]
   [Category("Plot")]
   public PlotCursorFlagType HarmonicCursorFlag {
      get {
         return harmCursorFlag;
      }
      set {
         harmCursorFlag = value;
         RefreshDisplay(LayoutChange.None);
      }
   }

   [Description("Flag of sideband cursors.")]
   [Category("Plot")]
   public PlotCursorFlagType SidebandCursorFlag {
      get {
         return sideCursorFlag;
      }
      set {
         sideCursorFlag = value;
         RefreshDisplay(LayoutChange.None);
      }
   }

  /// <summary>
   /// Gets the amplitude of an XY data set at the specified X data value.
   /// The X value must be in its original untransformed form.
   /// </summary>
   public virtual object GetAmplitudeAtScaled(int iSet, object oX) {
      // Verify the data set.
      if ((iSet < 0) || (iSet >= dataSetList.Count)) {
         // The valid range is 0 to Count-1. With three data sets, iSet 3 or -1 throws an
         // ArgumentException that names iSet.
         throw new System.ArgumentException("Invalid data set index specified.", nameof(iSet));
      }

      // Get the data set.
      DataSet ds = dataSetList[iSet];

      // Data must be transformed to original form first.
      object oXX = oX;
      // Only a NumericAxis maps through the data transforms. For any other X axis type, oX is
      // passed to GetAmplitudeAt unchanged.
      if (axis[0] is NumericAxis) {
         oXX = ds.data.UntransformValue(axisDataIndex[0], DrawingMath.ToDouble(oX));
      }

      // Get the amplitude.
      object oY = GetAmplitudeAt(iSet, oXX);

      // Transform data to screen values.
      if ((oY != null) && (axis[1] is NumericAxis)) {
         // A null amplitude is returned as is. Otherwise the Y value is put through the transform
         // for the column at axisDataIndex[1], but only when the Y axis is numeric.
         oY = ds.data.TransformValue(axisDataIndex[1], DrawingMath.ToDouble(oY));
      }

      // The result is in the same transformed units the plot displays, unless an axis is not
      // numeric, in which case that value is left untouched.
      return oY;
   }
}
}
