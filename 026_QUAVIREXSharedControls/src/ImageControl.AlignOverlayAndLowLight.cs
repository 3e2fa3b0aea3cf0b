/*
 * Drives the alignment-overlay button and its preferences popup, the ROI pass-throughs, and the
 * low-light button and slider of the image control. The align-overlay button state follows two
 * flags: whether the feature is enabled and whether the zoom/pan view has the overlay active.
 * SetAlignOvlyState also shows or closes the popup, which is created on first use and then kept.
 * Popup events feed opacity, recolor and edge settings back into the control under a re-entry flag
 * and raise AlignmentOverlayChanged. Low-light mode is gated by AllowLowLight. Its button toggles
 * an active flag, and the slider reports a percentage only when the mouse is not held down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Shared.Controls.Properties;
using QUAVIREX.Segmentation;
using HA = Hierarchy;
using WT = Alteridem.WinTouch;
using IA = ImageAccess;

namespace QUAVIREX.Shared.Controls
{
   public partial class ImageControl : UserControl
   {
      /// <summary>
      /// Maps the two flags onto three button states. Feature off gives Inactive. Feature on with
      /// the overlay already active gives Disable, with the adjust tooltip. Feature on with the
      /// overlay inactive gives Enable.
      /// </summary>
      private void SetAlignOvlyState()
      {
         if(_alignOvlyEnabled)
         {
            if(imageZoomPan.AlignmentOverlayActive)
            {
               buttonAlignOvly.SetState(enEnableDisableButtonState.Disable);
               toolTip.SetToolTip(buttonAlignOvly, Resources.ID_AdjustAlignOvly);
            }
            else
            {
               buttonAlignOvly.SetState(enEnableDisableButtonState.Enable);
               toolTip.SetToolTip(buttonAlignOvly, Resources.ID_EnableAlignOvly);
            }
         }
         else
         {
            buttonAlignOvly.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonAlignOvly, Resources.ID_AlignOvly);
         }
         // The popup opens only when the overlay is active and _showAlignOvlyPrefs is set; in
         // every other case a visible popup is closed. Playback is stopped first, and the popup's
         // opacity is seeded from the view so its control starts at the current value.
         if(imageZoomPan.AlignmentOverlayActive && _showAlignOvlyPrefs)
         {
            _stopPlayback?.Invoke();
            // CreateAlignOvlyPrefs also wires the popup's events, so it runs only while the field
            // is null to avoid subscribing the handlers twice.
            if(_alignOvlyPrefs == null)
               CreateAlignOvlyPrefs();
            _alignOvlyPrefs.Opacity = imageZoomPan.AlignmentOverlayOpacity;
            _alignOvlyPrefs.Enabled = true;
            _alignOvlyPrefs.Show(this);
         }
         else
         {
            if(_alignOvlyPrefs != null && _alignOvlyPrefs.Visible == true)
               _alignOvlyPrefs.Close();
         }
      }
      /// <summary>
      /// Setting this repeats the button-state mapping of SetAlignOvlyState, but leaves tooltips
      /// unchanged and never opens the popup. Turning the feature off closes a visible popup.
      /// </summary>
      public bool AlignmentOverlayEnabled
      {
         get { return _alignOvlyEnabled; }
         set
         {
            _alignOvlyEnabled = value;
            if(_alignOvlyEnabled == false)
            {
               buttonAlignOvly.SetState(enEnableDisableButtonState.Inactive);
               if(_alignOvlyPrefs != null && _alignOvlyPrefs.Visible == true)
                  _alignOvlyPrefs.Close();
            }
            else
            {
               if(imageZoomPan.AlignmentOverlayActive)
                  buttonAlignOvly.SetState(enEnableDisableButtonState.Disable);
               else
                  buttonAlignOvly.SetState(enEnableDisableButtonState.Enable);
            }
         }
      }
      public Bitmap AlignmentOverlay
      {
         get { return imageZoomPan.AlignmentOverlay; }
         set { imageZoomPan.AlignmentOverlay = value; }
      }
      /// <summary>
      /// Location (0,0) equals Point.Empty, which _alignOvlyPrefs_VisibleChanged takes to mean the
      /// popup is not yet placed; it then positions the popup under the button the first time it
      /// becomes visible.
      /// </summary>
      private void CreateAlignOvlyPrefs()
      {
         if(_alignOvlyPrefs == null)
         {
            _alignOvlyPrefs = new AlignOvlyPrefsPopup(_logger, _imageProvider, _touchUIMode);
            _alignOvlyPrefs.Location = new Point(0, 0);
            _alignOvlyPrefs.ValueChanged += _alignOvlyPrefs_ValueChanged;
            _alignOvlyPrefs.ModeChanged += _alignOvlyPrefs_ModeChanged;
            _alignOvlyPrefs.ColorChanged += _alignOvlyPrefs_ColorChanged;
            _alignOvlyPrefs.VisibleChanged += _alignOvlyPrefs_VisibleChanged;
            _alignOvlyPrefs.CloseRequest += _alignOvlyPrefs_CloseRequest;
         }
      }
      /// <summary>
      /// On first show, the popup is centred horizontally under the align-overlay button and placed
      /// 10 pixels below the control panel, in screen coordinates. Example: panel left 100, button
      /// left 40, button width 30 and popup width 200 give x = 100 + 40 + 15 - 100 = 55. However
      /// the popup is hidden, _showAlignOvlyPrefs is cleared, so SetAlignOvlyState will not reopen
      /// it.
      /// </summary>
      private void _alignOvlyPrefs_VisibleChanged(object sender, EventArgs e)
      {
         if(_alignOvlyPrefs.Visible && _alignOvlyPrefs.Location == Point.Empty)
         {
            var x = panelImageControls.Left + buttonAlignOvly.Left + (buttonAlignOvly.Width / 2) - (_alignOvlyPrefs.Width / 2);
            var pos = PointToScreen(new Point(x, panelImageControls.Bottom + 10));
            _alignOvlyPrefs.Location = pos;
         }
         if(!_alignOvlyPrefs.Visible && _showAlignOvlyPrefs == true)
            _showAlignOvlyPrefs = false;
      }
      /// <summary>
      /// The getter returns Point.Empty when no popup exists. The setter ignores Point.Empty and
      /// does nothing before the popup is created; any other value is passed through
      /// DisplayPosition.VerifyPosition with the popup size.
      /// </summary>
      public Point AlignOvlyPrefsLocation
      {
         get
         {
            if(_alignOvlyPrefs == null)
               return Point.Empty;
            return _alignOvlyPrefs.Location;
         }
         set
         {
            if(_alignOvlyPrefs != null && value != Point.Empty)
            {
               var pos = DisplayPosition.VerifyPosition(value, _alignOvlyPrefs.Size);
               _alignOvlyPrefs.Location = pos;
            }
         }
      }
      /// <summary>
      /// Sets Visible to false instead of calling Close, so the same popup instance and its event
      /// wiring are kept for the next show.
      /// </summary>
      private void _alignOvlyPrefs_CloseRequest(object sender, EventArgs e)
      {
         _showAlignOvlyPrefs = false;
         _alignOvlyPrefs.Enabled = false;
         _alignOvlyPrefs.Visible = false;
      }
      /// <summary>
      /// The inAlignOvlyChanged flag makes this handler, ColorChanged and ModeChanged ignore events
      /// raised while an opacity update runs. While the mouse is down on the popup nothing is
      /// applied. Otherwise the popup is disabled and repainted synchronously, opacity is pushed to
      /// the view, listeners are notified, and the popup is enabled again.
      /// </summary>
      private void _alignOvlyPrefs_ValueChanged(object sender, EventArgs e)
      {
         if(!inAlignOvlyChanged)
         {
            inAlignOvlyChanged = true;
            if(_alignOvlyPrefs.IsMouseDown == false)
            {
               _alignOvlyPrefs.Enabled = false;
               _alignOvlyPrefs.Invalidate();
               _alignOvlyPrefs.Update();
               imageZoomPan.AlignmentOverlayOpacity = _alignOvlyPrefs.Opacity;
               AlignmentOverlayChanged?.Invoke(this);
               _alignOvlyPrefs.Enabled = true;
            }
            inAlignOvlyChanged = false;
         }
      }
      /// <summary>
      /// Recolor flag and colour are only cached in fields here; the view is not updated directly.
      /// </summary>
      private void _alignOvlyPrefs_ColorChanged(object sender, EventArgs e)
      {
         if(!inAlignOvlyChanged)
         {
            _alignOvlyRecolor = _alignOvlyPrefs.RecolorOverlay;
            _alignOvlyColor = _alignOvlyPrefs.OverlayColor;
            AlignmentOverlayChanged?.Invoke(this);
         }
      }
      /// <summary>
      /// Only the edge-display flag is cached before listeners are notified.
      /// </summary>
      private void _alignOvlyPrefs_ModeChanged(object sender, EventArgs e)
      {
         if(!inAlignOvlyChanged)
         {
            _alignOvlyShowEdges = _alignOvlyPrefs.ShowEdges;
            AlignmentOverlayChanged?.Invoke(this);
         }
      }

      public List<Roi> GetROIs()
      {
         return _annotationContainer.GetROIs();
      }

      public void ClearROIs()
      {
         _annotationContainer.ClearROIs();
         imageZoomPan.RefreshROIs();
      }

      /// <summary>
      /// Passes the current ROI list to the _roiDefined callback and returns its result; the view
      /// redraws the ROIs either way.
      /// </summary>
      public enResult UpdateRoiData()
      {
         var result = _roiDefined(_annotationContainer.GetROIs());
         imageZoomPan.RefreshROIs();
         return result;
      }



      /// <summary>
      /// Leaves at most one ROI, and a null roi simply clears them all.
      /// </summary>
      public void SetROI(Roi roi)
      {
         _annotationContainer.ClearROIs();
         if(roi != null)
            _annotationContainer.AddROI(roi);
         imageZoomPan.RefreshROIs();
      }


      // Low Light

      public bool AllowLowLight { set { _allowLowLight = value; } }

      /// <summary>
      /// Enable/disable low light mode
      /// </summary>
      /// <param name="enabled"></param>
      public void EnableLowLight(bool enabled)
      {
         // Does nothing unless AllowLowLight was set true, and ignores calls that would not change
         // the state.
         if(_allowLowLight && _enableLowLight != enabled)
         {
            _enableLowLight = enabled;
            EnableLowLightButtons();
            // Only switching on redraws the button and slider; switching off hides the buttons
            // and the slider.
            if(_enableLowLight)
               SetLowLightState();
            else
            {
               sliderLowLight.Enabled = false;
               sliderLowLight.Visible = false;
            }
         }
      }

      private void EnableLowLightButtons()
      {
         buttonLowLight.Enabled = _enableLowLight;
         buttonLowLight.Visible = _enableLowLight;
         buttonLowLightDisabled.Visible = !_enableLowLight;
         buttonLowLightDisabled.Enabled = false;
      }

      /// <summary>
      /// Toggles the active flag, redraws, then reports the new state together with the last slider
      /// percentage.
      /// </summary>
      private void ButtonLowLight_Click(Object sender, EventArgs e)
      {
         _lowLightActive = !_lowLightActive;
         SetLowLightState();
         LowLightActiveChanged?.Invoke(this, _lowLightActive, _lastLowLightPercentage);
      }

      /// <summary>
      /// Set up low light display men it is being enabled
      /// </summary>
      private void SetLowLightState()
      {
         // When active, the slider is centred under the low-light button at the panel's bottom
         // edge, brought to the front and restored to the last reported percentage.
         if(_lowLightActive)
         {
            buttonLowLight.SetImage(enEnableDisableButtonState.Enable);
            var x = panelImageControls.Left + buttonLowLight.Left + (buttonLowLight.Width / 2) - (sliderLowLight.Width / 2);
            sliderLowLight.Location = new Point(x, panelImageControls.Bottom);
            sliderLowLight.Visible = true;
            sliderLowLight.Enabled = true;
            sliderLowLight.BringToFront();
            sliderLowLight.Value = _lastLowLightPercentage;
         }
         else
         {
            buttonLowLight.SetImage(enEnableDisableButtonState.Disable);
            sliderLowLight.Enabled = false;
            sliderLowLight.Visible = false;
         }
      }

      /// <summary>
      /// Value changes made while the slider's mouse is down are ignored; otherwise the percentage
      /// is stored and reported.
      /// </summary>
      private void SliderLowLight_ValueChanged(Object sender, EventArgs e)
      {
         if(sliderLowLight.IsMouseDown == false)
         {
            _lastLowLightPercentage = sliderLowLight.Value;
            LowLightPercentageChanged?.Invoke(this, _lastLowLightPercentage);
         }
      }

		public bool IsLocationUsed(string locName)
		{
			return _annotationContainer.IsLocationUsed(locName);
		}
   }
}
