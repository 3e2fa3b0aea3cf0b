/*
 * Manages the distance-marker feature of the image control: the distances button, the distance
 * editor window, and pass-throughs to the annotation container that loads, stores, remaps and
 * queries named distances. While a distance-marker or segmented-object edit is active, the
 * matching edit event disables a fixed set of toolbar buttons and, in touch mode, gestures on the
 * view. The buttons are restored when editing ends. Changes to the marker set recompute the named
 * distances used by ROIs and annotations. Many forwarding methods first check that the container
 * exists.
 */
using System;
using System.Windows.Forms;
using QUAVIREX.Common;
using IA = ImageAccess;
using HA = Hierarchy;
using QUAVIREX.Common.UI;
using System.Drawing;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
   public partial class ImageControl : UserControl
   {
      //-----------------------------------------------------------------------
      // Measurement Distances (Distance Markers)
      //-----------------------------------------------------------------------

      public bool AllowDistances
      {
         // Same pattern as AllowObjects: it acts only on change and lays out the panel again once
         // initialised. It refreshes the button inside a re-enable/disable wrap because
         // SetDistancesButtonState skips disabled buttons.
         set
         {
            if(_allowDistances != value)
            {
               _allowDistances = value;
               imageZoomPan.AllowDistances = _allowDistances;
               if(_imageControlsInitialized == true)
                  AdjustImageControlPanel();

               if(_allowDistances == true)
               {
                  var disableButton = buttonDistances.IsDisabled;
                  if(disableButton == true)
                     buttonDistances.Reenable();
                  SetDistancesButtonState();
                  if(disableButton == true)
                     buttonDistances.Disable();
               }
            }
         }
      }

      /// <summary>
      /// Order of checks: a disabled button is left alone; distances not allowed gives Inactive;
      /// any non-default distance marker gives Disable; otherwise Enable.
      /// </summary>
      public void SetDistancesButtonState()
      {
         if(buttonDistances.IsDisabled)
            return;
         if(!_allowDistances)
            buttonDistances.SetState(enEnableDisableButtonState.Inactive);
         else
         {
            if(_annotationContainer.NonDefaultDistMarkersPresent())
               buttonDistances.SetState(enEnableDisableButtonState.Disable);
            else
               buttonDistances.SetState(enEnableDisableButtonState.Enable);
         }
      }
      public bool AllowDistanceEditing
      {
         // Acts on every assignment. Revoking editing disables the button and closes an open
         // distance editor.
         set
         {
            _allowDistanceEditing = value;
            if(_allowDistanceEditing == true)
               buttonDistances.Reenable();
            else
            {
               buttonDistances.Disable();
               if(_distMarkerCreator != null && _distMarkerCreator.Visible == true)
                  _distMarkerCreator.Close();
            }
         }
      }

      private void ButtonDistances_Click(Object sender, EventArgs e)
      {
         // These guards mirror ButtonObjects_Click, so neither editor opens while the other is
         // visible.
         if(_allowDistanceEditing == false)
            return;
         if(_distMarkerCreator != null && _distMarkerCreator.Visible == true)
            return;
         if(_objectEditor != null && _objectEditor.Visible == true)
            return;
         ManageAnnotationInfoMessage();
         buttonDistances.Focus();
         var parForm = GetParentForm(this);
         // Unlike the object editor, no location is saved or restored; a new editor is placed 25
         // pixels right of and below the parent form's top-left corner. It is shown only when it
         // is newly created.
         if(_distMarkerCreator == null)
         {
            _distMarkerCreator = new DistanceEditor(parForm, _imageProvider, _annotationContainer, this, imageZoomPan, _appSettingsShared, _touchUIMode);
            _distMarkerCreator.FormClosed += _distMarkerCreator_FormClosed;
            _distMarkerCreator.Location = new Point(parForm.Location.X + 25, parForm.Location.Y + 25);
            _distMarkerCreator.Show(parForm);
         }
      }

      private void _distMarkerCreator_FormClosed(Object sender, FormClosedEventArgs e)
      {
         // Detaching, disposing and nulling mean the next click creates a fresh editor.
         _distMarkerCreator.FormClosed -= _distMarkerCreator_FormClosed;
         _distMarkerCreator.Dispose();
         _distMarkerCreator = null;
      }

      private void _annotationContainer_ActiveDistMarkerChanged(Object sender, Annotation activeDistMarker)
      {
         // For the moment, we don't use the image visualization to transfer information
         // between hosts
      }

      /// <summary>
      /// Named distances on ROIs and annotations depend on the markers, so both are recomputed
      /// whenever the marker set changes.
      /// </summary>
      private void _annotationContainer_DistMarkersChanged(Object sender)
      {
         UpdateRoiNamedDistances();
         UpdateAnnotationNamedDistances();
      }

      private void _annotationContainer_DistMarkersEditChanged(Object sender, bool editActive)
      {
         // Entering edit disables thirteen buttons, the grid through ForceDisable, and touch
         // gestures on the view. Leaving edit re-enables whatever is allowed and refreshes the
         // distances button if it came back enabled. DistancesEditChanged and
         // NotifyEditOrCreateActive fire in both directions.
         _distanceEditActive = editActive;
         if(_distanceEditActive == true)
         {
            buttonDistances.Disable();
            buttonObjects.Disable();
            buttonAnnotations.Disable();
            buttonAdjustThresholdMapping.Disable();
            buttonMotionMap.Disable();
            buttonMotionMap_Uncal.Disable();
            buttonPhaseMap.Disable();
            buttonAlarmOverlay.Disable();
            buttonEditRecording.Disable();
            buttonAmplificationRegion.Disable();
            buttonFilter.Disable();
            buttonFilterWizard.Disable();
            buttonGrid.ForceDisable();
            if(_touchUIMode)
               gestureListenerIZP_Enable(false);
         }
         else
         {
            ReenableButtonsIfAllowed();
            if(_touchUIMode)
               gestureListenerIZP_Enable(true);
            if(!buttonDistances.IsDisabled)
               SetDistancesButtonState();
         }
         DistancesEditChanged?.Invoke(this, editActive);
         NotifyEditOrCreateActive();
      }

      private void SegmentedObjectManager_SegObjEditChanged(Object sender, bool editActive)
      {
         // The view learns the edit state first. On entry, each motion map, uncalibrated motion
         // map, phase map or alarm overlay whose state flag is set has its click handler called
         // before the same thirteen buttons are disabled. Unlike the distance handler, no public
         // edit-changed event is raised; only NotifyEditOrCreateActive runs.
         _segObjEditActive = editActive;
         imageZoomPan.SegmentedObjectEditActive = editActive;
         if(_segObjEditActive == true)
         {
            if(_motionMapState == true)
               OnMotionMapClick();
            if(_motionMapState_Uncal == true)
               OnMotionMapClick_Uncal();
            if(_phaseMapState == true)
               OnPhaseMapClick_Uncal();
            if(_alarmOverlayState == true)
               OnAlarmOverlayClick();
            buttonDistances.Disable();
            buttonObjects.Disable();
            buttonAnnotations.Disable();
            buttonAdjustThresholdMapping.Disable();
            buttonMotionMap.Disable();
            buttonMotionMap_Uncal.Disable();
            buttonPhaseMap.Disable();
            buttonAlarmOverlay.Disable();
            buttonEditRecording.Disable();
            buttonAmplificationRegion.Disable();
            buttonFilter.Disable();
            buttonFilterWizard.Disable();
            buttonGrid.ForceDisable();
            if(_touchUIMode)
               gestureListenerIZP_Enable(false);
         }
         else
         {
            ReenableButtonsIfAllowed();
            if(_touchUIMode)
               gestureListenerIZP_Enable(true);
            if(!buttonObjects.IsDisabled)
               SetObjectsButtonState();
         }
         NotifyEditOrCreateActive();
      }



      public bool UpdateRoiNamedDistances()
      {
         return _annotationContainer.UpdateRoiNamedDistances();
      }
      public void UpdateAnnotationNamedDistances()
      {
         _annotationContainer.UpdateAnnotationNamedDistances();
      }
      public void UpdateAnnotationFocalLength()
      {
         _annotationContainer.UpdateAnnotationFocalLength();
      }

      public void ResetDistMarkers()
      {
         // Does nothing when no distance editor exists.
         if(_distMarkerCreator != null)
            _distMarkerCreator.ResetDistMarkers();
      }
      /// <summary>
      /// Remove distance markers generally because a new distribution has been loaded from the db and the current named
      /// distances are now obsolete.
      /// </summary>
      public void ClearDistances(bool clearDb)
      {
         _annotationContainer.ClearDistMarkers();
      }

      /// <summary>
      /// Remove single named distance from source document association
      /// </summary>
      /// <param name="d"></param>
      public void RemoveDistance(Annotation d)
      {
         // d is cast directly to IDistanceMarker, so it must be non-null and implement that
         // interface. Default markers are never removed. An existing editor is told first, then
         // the container removes the marker, passing true.
         if(((IDistanceMarker)d).IsDefault)
            return;
         if(_distMarkerCreator != null)
            _distMarkerCreator.RemoveDistance(d);
         _annotationContainer.RemoveDistMarker(d, true);
      }

      /// <summary>
      /// Is there at least one named distance available
      /// </summary>
      public bool DistancesDefined
      {
         // Returns false, instead of throwing, when the container is missing.
         get { return _annotationContainer == null ? false : _annotationContainer.DistMarkersPresent(); }
      }

      public bool UpdateDistanceMarkers(IA.RecordingProperties recProps)
      {
         // Short-circuits to false without calling the update when the container or recProps is
         // null.
         return _annotationContainer != null && recProps != null && _annotationContainer.UpdateDistanceMarkers(recProps);
      }
      public bool UpdateDistanceMarkers()
      {
         return _annotationContainer != null && _annotationContainer.UpdateDistanceMarkers();
      }

      public void SetDefaultDistance(double defDist, enDistanceUnits? units = null, bool? defDistCalc = null)
      {
         if(_annotationContainer != null)
            _annotationContainer.UpdateDefaultDistance(defDist, units, defDistCalc);
      }

      public void UpdateMeasurementAnnotations()
      {
         if(_annotationContainer != null)
            _annotationContainer.UpdateMeasurementAnnotations();
      }

      public void KeepDistMarkersVisible3d()
      {
         if(_annotationContainer != null)
            _annotationContainer.KeepDistMarkersVisible3d();
      }

      /// <summary>
      /// Set up distance storage from db
      /// </summary>
      /// <param name="r"></param>
      public void SetDistanceStore(HA.Recording r, bool load = false, IA.RecordingProperties recProps = null)
      {
         // The recording store is set even when r is null or load is false. Only a real load reads
         // markers, raises the change event so listeners see the new set, and refreshes the button
         // inside the re-enable/disable wrap.
         _annotationContainer.RecordingStore = r;

         if(r != null && load == true)
         {
            // Load distances from DB for this recording
            _annotationContainer.LoadDistMarkerSetFromDb(recProps);
            _annotationContainer.RaiseDistMarkersChanged();

            var disableButton = buttonDistances.IsDisabled;
            if(disableButton == true)
               buttonDistances.Reenable();
            SetDistancesButtonState();
            if(disableButton == true)
               buttonDistances.Disable();
         }
      }

      public void StoreDistancesToDb()
      {
         _annotationContainer.StoreDistMarkerSetToDb();
      }

      public void GetActiveDistance(out string name, out double value, out enDistanceUnits units)
      {
         // Starts from the container's units, default distance and default name, then takes the
         // first marker flagged ActiveDistance. Units always come from the container, never from
         // the marker. Example: with no active marker, the default name and value come back
         // unchanged.
         units = _annotationContainer.DistanceUnits;
         value = _annotationContainer.DefaultDistance;
         name = AnnotationContainer.DefaultDistanceName;
         foreach(var a in _annotationContainer.GetDistMarkers())
         {
            IDistanceMarker m = a as IDistanceMarker;
            if(m != null && m.ActiveDistance == true)
            {
               name = m.DistanceName;
               value = m.Distance;
               return;
            }
         }
      }

      public bool GetNamedDistance(string name, out double value, out enDistanceUnits units)
      {
         return _annotationContainer.GetNamedDistMarker(name, out value, out units);
      }

      public bool WillAllDistancesMap(Rectangle orgRect, Rectangle tgtRect)
      {
         // This overload passes Rectangle.Empty as stORect.
         return WillAllDistancesMap(orgRect, tgtRect, Rectangle.Empty);
      }

      public bool WillAllDistancesMap(Rectangle orgRect, Rectangle tgtRect, Rectangle stORect)
      {
         // A missing container counts as not mappable.
         if(_annotationContainer == null)
            return false;
         return _annotationContainer.WillAllDistMarkersMap(orgRect, tgtRect, stORect);
      }

      public void RemapDistances(Rectangle orgRect, Rectangle tgtRect)
      {
         // This overload passes Rectangle.Empty as stORect.
         RemapDistances(orgRect, tgtRect, Rectangle.Empty);
      }

      public void RemapDistances(Rectangle orgRect, Rectangle tgtRect, Rectangle stORect)
      {
         if(_annotationContainer != null)
            _annotationContainer.RemapDistMarkers(orgRect, tgtRect, stORect);
      }

      public void RemapDistances(enBinning orgBinning, enBinning tgtBinning)
      {
         if(_annotationContainer != null)
            _annotationContainer.RemapDistMarkers(orgBinning, tgtBinning);
      }

      public enDistanceUnits CurrentDistanceUnits { get { return _annotationContainer.DistanceUnits; } }

      private void _roiContainer_SelectedRoiChanged(Object sender, Roi seleRoi)
      {
         // Only a cleared selection runs the _roiDefined callback, and its result is discarded.
         if(seleRoi == null)
         {
            _roiDefined(_annotationContainer.GetROIs());
         }
      }
   }
}
