/*
 * Stores the delegates the image control calls for motion-map, phase-map and recording-property
 * data and for filter set-up, resets each map type's preference control, and toggles the
 * motion-map preferences panel. Preference controls may not exist yet, so each reset or calculator
 * push is skipped while its control is null. Showing the motion-map panel closes the other overlay
 * preference panels first.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Segmentation;
using WT = Alteridem.WinTouch;
using Font = System.Drawing.Font;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
   public partial class ImageControl : UserControl
   {
      public void SetMotionMapRequestedDelegate_Uncal(GetMotionMapCalculatorDelegate_Uncal gmmcd_Uncal)
      {
         // The delegate is called at once only if the uncalibrated preference control already
         // exists; otherwise it is just stored.
         _gmmcd_Uncal = gmmcd_Uncal;
         if(_motionMapPrefsControl_Uncal != null)
            _motionMapPrefsControl_Uncal.SetMotionMapCalculator(_gmmcd_Uncal());
      }

      /// <summary>
      /// Called when a change occurs in the parameters controlling motion map calculation. These may be
      /// changed by the user or default to the last setting from the user preferences store.
      /// </summary>
      public void ResetMotionMapPrefs()
      {
         if(_motionMapPrefsControl != null)
            _motionMapPrefsControl.Reset();
      }
      public void ResetMotionMapPrefs_Uncal()
      {
         if(_motionMapPrefsControl_Uncal != null)
            _motionMapPrefsControl_Uncal.Reset();
      }

      public void SetPhaseMapRequestedDelegate(GetPhaseMapCalculatorDelegate_Uncal gpmcd)
      {
         // The phase-map delegate follows the same rule: it is invoked now only when the phase-map
         // preference control exists.
         _gpmcd = gpmcd;
         if(_phaseMapPrefsControl_Uncal != null)
            _phaseMapPrefsControl_Uncal.SetPhaseMapCalculator(_gpmcd());
      }
      public void SetRecordingPropertiesDelegate(GetRecordingPropertiesDelegate grpd)
      {
         // _objectEditor_FormClosed invokes _grpd with no null check, so this must be set before
         // an object editor closes.
         _grpd = grpd;
      }
      public void ResetPhaseMapPrefs_Uncal()
      {
         if(_phaseMapPrefsControl_Uncal != null)
            _phaseMapPrefsControl_Uncal.Reset();
      }

      public void ResetAlarmOverlayPrefs()
      {
         if(_alarmOverlayPrefsControl != null)
            _alarmOverlayPrefsControl.Reset();
      }

      //--------------------------------------------------------------------
      // Method definition for method called to create a filter
      // that will discriminate by assigning different scaling factors to 
      // different parts of the frequency distribution over the image
      //--------------------------------------------------------------------
      public void SetInitFilterRequestDelegate(InitFilterForSpectFreqDelegate ifsfd)
      {
         _ifsfd = ifsfd;
      }

      public void DisableAllMaps()
      {
         // Only the three map flags are cleared; the alarm overlay is untouched.
         EnableMotionMap = false;
         EnableMotionMap_Uncal = false;
         EnablePhaseMap = false;
      }

      //-------------------------------------------------------------------
      // ImageControlOverlayUI
      //-------------------------------------------------------------------
      private void OnMotionMapPrefsRequested()
      {
         // The control is created on the first request, but it is only toggled while the motion
         // map is on. With the map off, a request only creates it.
         if(_motionMapPrefsControl == null)
            CreateMotionMapPrefsControl();
         if(_motionMapState == true)
         {
            _motionMapPrefsControl.Visible = !_motionMapPrefsControl.Visible;
            if(_motionMapPrefsControl.Visible == true)
            {
               // Opening this panel closes the align-overlay popup, the amplitude span slider, the
               // motion-vector preferences, and the uncalibrated motion-map, phase-map and
               // alarm-overlay panels.
               if(_alignOvlyPrefs != null && _alignOvlyPrefs.Visible == true)
                  _alignOvlyPrefs.Close();
               if(_showAmplSpanSlider == true)
                  _transAmplSpanControl_CloseRequest(null, null);
               if(_showMotVectPrefs == true)
                  _motionVectorPrefsControl_CloseRequest(null, null);
               if(_motionMapPrefsControl_Uncal != null && _motionMapPrefsControl_Uncal.Visible == true)
                  _motionMapPrefsControl_Uncal.Close();
               if(_phaseMapPrefsControl_Uncal != null && _phaseMapPrefsControl_Uncal.Visible == true)
                  _phaseMapPrefsControl_Uncal.Close();
               if(_alarmOverlayPrefsControl != null && _alarmOverlayPrefsControl.Visible == true)
                  _alarmOverlayPrefsControl.Close();
            }
            // Runs after every toggle, whether the panel was shown or hidden.
            SetMotionMapPrefsControlState();
         }
      }
   }
}
