/*
 * Loads and stores annotation data for a recording and manages the objects button and the object
 * editor window. SetAnnotationsStore points the annotation container at a recording, then loads
 * amplification regions, mapping regions, uncalibrated mapping regions, ROIs and annotations in
 * turn, recording each failure as a flag. The objects button state depends on whether objects are
 * allowed and whether SegmentedObjectManager holds any objects. Closing the object editor saves
 * its position, disposes it, and may offer an alarm evaluation.
 */
using System;
using System.Windows.Forms;
using QUAVIREX.Common;
using System.Drawing;
using IA = ImageAccess;
using HA = Hierarchy;
using QUAVIREX.AutoAssetAlarm;

namespace QUAVIREX.Shared.Controls
{
   public partial class ImageControl : UserControl
   {
      /// <summary>
      /// Every load step runs even after an earlier one fails. status collects one flag per failed
      /// step, and the method returns true only when none failed. Each region-changed event is
      /// raised after its load whether or not it succeeded.
      /// </summary>
      public bool SetAnnotationsStore(HA.Recording r, IA.RecordingProperties recProps, out AnnotationStoreLoadErrors status)
      {
         status = AnnotationStoreLoadErrors.None;
         _annotationContainer.RecordingStore = r;
         _annotationContainer.RecProperties = recProps;
         // Asset speed is read once here and used later for the ROI load.
         var assetSpeed = recProps.AssetSpeed;
         if(!_annotationContainer.LoadRegionSetFromDb(enRegionSetType.Amplification))
            status |= AnnotationStoreLoadErrors.AmpRegionsLoadFailure;
         // A disabled button is re-enabled just long enough for SetAmplRegButtonState to refresh
         // it, then disabled again, so its disabled status is kept.
         var disableButton = buttonAmplificationRegion.IsDisabled;
         if(disableButton == true)
            buttonAmplificationRegion.Reenable();
         SetAmplRegButtonState();
         if(disableButton == true)
            buttonAmplificationRegion.Disable();
         AmplifyRegionChanged?.Invoke(this, _regionEditActive, _isActiveRegionSegment, _regionDefaultSense);
         if(!_annotationContainer.LoadRegionSetFromDb(enRegionSetType.Mapping))
            status |= AnnotationStoreLoadErrors.MapRegionsLoadFailure;
         MappingRegionChanged?.Invoke(this, _regionEditActive, _isActiveRegionSegment, _regionDefaultSense);
         if(!_annotationContainer.LoadRegionSetFromDb(enRegionSetType.Mapping_Uncal))
            status |= AnnotationStoreLoadErrors.MapRegionsUncalLoadFailure;
         MappingRegionUncalChanged?.Invoke(this, _regionEditActive, _isActiveRegionSegment, _regionDefaultSense);
         if(!_annotationContainer.LoadROIsFromDb(assetSpeed))
            status |= AnnotationStoreLoadErrors.ROIsLoadFailure;
         if(!_annotationContainer.LoadAnnotationsFromDb())
            status |= AnnotationStoreLoadErrors.AnnotationsLoadFailure;
         return (status == AnnotationStoreLoadErrors.None);
      }

      public void StoreAnnotationsToDb()
      {
         _annotationContainer.StoreAnnotationsToDb();
      }

      public void StoreROIsToDb()
      {
         _annotationContainer.StoreROIsToDb();
      }


      //-----------------------------------------------------------------------
      // Objects
      //-----------------------------------------------------------------------

      // Can we create objects
      public bool AllowObjects
      {
         // Work happens only on a real change. The panel is laid out again only once the image
         // controls are initialised. When objects become allowed, the button is refreshed inside a
         // re-enable/disable wrap, because SetObjectsButtonState returns early for a disabled
         // button.
         set
         {
            if(_allowObjects != value)
            {
               _allowObjects = value;
               imageZoomPan.AllowObjects = _allowObjects;
               if(_imageControlsInitialized == true)
                  AdjustImageControlPanel();

               if(_allowObjects == true)
               {
                  var disableButton = buttonObjects.IsDisabled;
                  if(disableButton == true)
                     buttonObjects.Reenable();
                  SetObjectsButtonState();
                  if(disableButton == true)
                     buttonObjects.Disable();
               }
            }
         }
      }

      /// <summary>
      /// Order of checks: a disabled button is left alone; objects not allowed gives Inactive; at
      /// least one segmented object gives Disable; none gives Enable.
      /// </summary>
      public void SetObjectsButtonState()
      {
         if(buttonObjects.IsDisabled)
            return;
         if(!_allowObjects)
            buttonObjects.SetState(enEnableDisableButtonState.Inactive);
         else
         {
            if(SegmentedObjectManager.Instance.SegmentedObjects.Count > 0)
               buttonObjects.SetState(enEnableDisableButtonState.Disable);
            else
               buttonObjects.SetState(enEnableDisableButtonState.Enable);
         }
      }

      // Can we manipulate objects
      public bool AllowObjectEditing
      {
         // Unlike AllowObjects, this setter acts on every assignment. Revoking editing disables
         // the button and closes an open object editor.
         set
         {
            _allowObjectEditing = value;
            if(_allowObjectEditing == true)
               buttonObjects.Reenable();
            else
            {
               buttonObjects.Disable();
               if(_objectEditor != null && _objectEditor.Visible == true)
                  _objectEditor.Close();
            }
         }
      }

      public void LaunchObjectFinding()
      {
         // Runs the same path as a user click on the objects button, including all of its guards.
         ButtonObjects_Click(this, new EventArgs());
      }

      private void ButtonObjects_Click(Object sender, EventArgs e)
      {
         // Nothing happens when editing is disallowed or when the object editor or the distance
         // editor is already visible.
         if(_allowObjectEditing == false)
            return;
         if(_objectEditor != null && _objectEditor.Visible == true)
            return;
         if(_distMarkerCreator != null && _distMarkerCreator.Visible == true)
            return;
         buttonObjects.Focus();
         var parForm = GetParentForm(this);

         // The editor is built only when none exists. Its first location comes from saved
         // settings, or when none is saved it is centred 10 pixels under the objects button;
         // either way DisplayPosition.VerifyPosition checks it.
         if(_objectEditor == null)
         {
            _objectEditor = new ObjectEditor(parForm, _imageProvider, _annotationContainer, this, imageZoomPan, _appSettingsShared, DeleteObjectAlarmBasisHandler, _touchUIMode, _allowAI);
            _objectEditor.FormClosed += _objectEditor_FormClosed;
            Point loc = new Point();
            if(_appSettingsShared.ObjectEditorLocation != Point.Empty)
               loc = _appSettingsShared.ObjectEditorLocation;
            else
            {
               var x = panelImageControls.Left + buttonObjects.Left + (buttonObjects.Width / 2) - (_objectEditor.Width / 2);
               loc = PointToScreen(new Point(x, panelImageControls.Bottom + 10));
            }
            _objectEditor.Location = DisplayPosition.VerifyPosition(loc, _objectEditor.Size);
         }
         _objectEditor.Show(parForm);
      }

      private void _objectEditor_FormClosed(Object sender, FormClosedEventArgs e)
      {
         // The location is saved before disposal so the next editor opens in the same place.
         // DialogResult is read before Dispose, and the field is set to null so the next click
         // builds a new editor.
         _appSettingsShared.ObjectEditorLocation = _objectEditor.Location;
         var ok = _objectEditor.DialogResult;
         _objectEditor.FormClosed -= _objectEditor_FormClosed;
         _objectEditor.Dispose();
         _objectEditor = null;

         ObjectsChanged?.Invoke(this);
         var props = _grpd();
         // Alarm evaluation is offered only when the editor closed with OK, objects exist, alarms
         // are present for the current spectrum and waveform units, and the recording has more
         // than 64 images. EnableAlarmOverlay is set before the question, even if the user then
         // cancels.
         if(ok == DialogResult.OK && SegmentedObjectManager.Instance.SegmentedObjects.Count > 0 && SegmentedObjectManager.Instance.AlarmsPresent(_appSettingsShared.UnitsSpectrum, _appSettingsShared.UnitsWaveform) && props.TotalNumImages > 64)
         {
            EnableAlarmOverlay = true;
            var doOverlay = false;
            // When the question is not suppressed, Cancel returns with no overlay and Yes runs it.
            // Ticking the don't-show box stores the answer as the automatic choice. When the
            // question is suppressed, that stored choice decides.
            if(!_appSettingsShared.DontShowAlarmEvalQuestion)
            {
               var d = new AlarmEvalInfoDlg();
               var result = d.ShowDialog();
               if(result != DialogResult.Cancel)
               {
                  if(d.GetDontShow())
                  {
                     _appSettingsShared.DontShowAlarmEvalQuestion = true;
                     _appSettingsShared.AutoAlarmEval = result == DialogResult.Yes;
                  }
                  if(result == DialogResult.Yes)
                     doOverlay = true;
               }
               else
                  return;
            }
            else
               doOverlay = _appSettingsShared.AutoAlarmEval;
            if(doOverlay)
               OnAlarmOverlayClick();
         }
      }

      public void SetObjectButtonStateOnLoad(HA.Recording r, bool load = false)
      {
         // Does nothing unless a recording is given and load is true; otherwise it refreshes the
         // button with the same re-enable/disable wrap.
         if(r != null && load == true)
         {
            var disableButton = buttonObjects.IsDisabled;
            if(disableButton == true)
               buttonObjects.Reenable();
            SetObjectsButtonState();
            if(disableButton == true)
               buttonObjects.Disable();
         }
      }

   }
}
