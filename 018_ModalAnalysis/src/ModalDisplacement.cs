/*
 * Computes optical displacement waveforms for measurement locations from recorded image files and
 * caches them as optical triax records. The entry point is ProcessChangedMeasurementLocations. It
 * recomputes every changed location through UpdateMeasurementLocationOpticalData, which calls
 * UpdateMeasLocOpticalData once per location, and that in turn calls ComputeOpticalTriax once per
 * associated recording. It then drops the cached filtered triaxes held by mode shapes.
 * ComputeOpticalTriax and ComputeFilteredOpticalTriax share one acquisition sequence: a stereo
 * calculation for AI acquisitions, or a single-camera calculation otherwise, each awaited behind a
 * modal processing dialog. The main window form and the current processing dialog are static
 * fields shared by all of these calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Emgu.CV;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using LorraRex;

namespace ModalAnalysis
{
  public class ModalDisplacement
  {
    /// <summary>
    /// Owner window for the processing dialogs. ProcessChangedMeasurementLocations refuses to run
    /// until this is set to a live form with a created handle.
    /// </summary>
    private static Form _mainWindowForm;
    /// <summary>
    /// The processing dialog currently in use. The progress callbacks read this static field when
    /// they run, so progress reports go to whichever dialog was assigned most recently.
    /// </summary>
    private static GenericProcessingDlg _processingDialog;
    public static Form MainWindowForm
    {
      get
      {
        return _mainWindowForm;
      }
      set
      {
        _mainWindowForm = value;
      }
    }
    /// <summary>
    /// Returns a new array and leaves the input untouched. For example, [1.5, -2] with scale -1
    /// gives [-1.5, 2].
    /// </summary>
    private static double[] ScaleArray(double[] input, double scale)
    {
      double[] ret = new double[input.Length];
      for (int idx = 0; idx < input.Length; ++idx)
      {
        ret[idx] = input[idx] * scale;
      }
      return ret;
    }
    /// <summary>
    /// Passed to the stereo calculation as its message callback.
    /// </summary>
    private static void ShowMessage(string message)
    {
      MessageBox.Show(message);
    }

    /// <summary>
    /// Runs the displacement calculation for one recording and appends the resulting triax to
    /// mLoc.OpticalTriaxes. It returns ok, or invalid when a required axis is missing or flat; the
    /// triax is still appended in that case. When the dialog does not end with OK, nothing is
    /// appended and the method returns noTrackedPoints on Abort or error otherwise.
    /// </summary>
    public static enResult ComputeOpticalTriax(QUAVIREX_log logger, Form parent, ModalProjectStruct project, ImageFileAccess imageFileAccess, 
        RecordingProperties recProps, MeasurementLocationStruct mLoc, DateTime timestamp, float sampleRate)
    {
      ProcessDisplacement procDisp = new ProcessDisplacement(logger);
      procDisp.Invisibility = true;
      StereoDispCalcs stereoProcDisp = new StereoDispCalcs(logger);
      float[] wfrmX = null;
      float[] wfrmY = null;
      float[] wfrmXR = null;
      float[] wfrmYR = null;
      float[] wfrmZ = null;
      bool[] errors = null;
      // Coverage options
      int coverageType = -1;
      float coverageNum = -1;
      float coverageNumX = -1;
      float coverageGoodNum = -1;
      float coveragePctOverThreshold = -1;
      System.Drawing.PointF[][] bestTrackingPtsGrp1 = null;
      System.Drawing.PointF[][] bestTrackingPtsGrp2 = null;
      double distance = 0;
      string history = null;
      enDistanceUnits distanceUnits = default(enDistanceUnits);
      DialogResult dr;

      if (project.ModalTemplate.AcquisitionType == AcquisitionType.AI)
      {
        // Placeholder value only; the dialog result assigned below always replaces it.
        dr = DialogResult.OK;
        ushort[] imageX1Bits;
        ushort[] imageY1Bits;
        byte[] imgXBytes, imgYBytes;
        DateTime tm0, tm1;
        // Only the first frame pair is read. Its byte buffers seed the left and right reference
        // bitmaps for the stereo calculation.
        imageFileAccess.ReadImagePair(0, recProps, out tm0, out tm1, out imageX1Bits, out imageY1Bits, true,
            out imgXBytes, out imgYBytes);

        // A single grayscale image sized Width by Height is reused. Its bytes are set to the left
        // frame and converted, then set to the right frame and converted.
        var image1 = new Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>((int)recProps.Width, (int)recProps.Height);
        image1.Bytes = imgXBytes;
        Bitmap left = image1.ToBitmap();
        image1.Bytes = imgYBytes;
        Bitmap right = image1.ToBitmap();

        var ROI = Rectangle.Round(mLoc.CalcROI);
        var SndROI = Rectangle.Round(mLoc.SecondaryROI);
        // Both ROIs are normalized against the full frame size before they are handed to the
        // calculations.
        ROI = ROICalcContainer.NormalizeRoiRectForCalcs(ROI, new System.Drawing.Size((int)recProps.Width, (int)recProps.Height));
        SndROI = ROICalcContainer.NormalizeRoiRectForCalcs(SndROI, new System.Drawing.Size((int)recProps.Width, (int)recProps.Height));

        bool shiftOverlap = false;

        _processingDialog = new GenericProcessingDlg("Performing Calculations...");
        _processingDialog.Invisibility = true;
        // Progress<int> captures the synchronization context at construction, so when it is
        // created on the UI thread the updates reach the dialog on that thread.
        var progressIndicator = new Progress<int>(value => _processingDialog.UpdateProgress(value));

        // The stereo calculation is awaited synchronously over frames 0 to TotalNumImages - 1 (for
        // example frames 0..499 for 500 images). DistanceUnit is shifted down by one to match
        // enDistanceUnits, so a stored unit of 1 maps to enum value 0.
        var results = stereoProcDisp.PerformStereoCalculations(imageFileAccess, 0, ROI, left, SndROI, right,
            recProps, mLoc.Distance, (enDistanceUnits)(mLoc.DistanceUnit - 1), ShowMessage, progressIndicator,
            enHighPassFilter.Disabled, 0, recProps.TotalNumImages - 1, false, 0).GetAwaiter().GetResult();

        // The dialog result decides what happens next: OK accepts, Retry reruns as a single
        // camera, Abort means no tracked points, and anything else is an error.
        dr = _processingDialog.ShowDialog();

        // Waveforms are taken only on success; otherwise they stay null and the result is reported
        // as invalid further down.
        if (results.DisplacementCalculationsResult == Result.Success)
        {
          wfrmX = results.WaveformXLeft;
          wfrmY = results.WaveformYLeft;
          wfrmXR = results.WaveformXRight;
          wfrmYR = results.WaveformYRight;
          wfrmZ = results.WaveformZ;
          errors = results.Error;
        }

        // Retry reruns the single-camera calculation on the primary ROI, moved back by the stereo
        // overlap offset. For example, an overlap of (120, 4) moves the ROI 120 pixels left and 4
        // pixels up. Rectangle is a struct, so only the local ROI changes.
        if (dr == DialogResult.Retry)
        {
          shiftOverlap = true;
          ROI.Offset(-recProps.StereoOverlapRonL.X, -recProps.StereoOverlapRonL.Y);
          try { _processingDialog?.Dispose(); } catch { }
          _processingDialog = new GenericProcessingDlg("Performing Calculations...");
          _processingDialog.Invisibility = true;
          progressIndicator = new Progress<int>(value => _processingDialog.UpdateProgress(value));
          var retryCalcs = procDisp.PerformCalculationsAsync(
                                  imageFileAccess,
                                  recProps,
                                  null,
                                  ROI,
                                  mLoc.Distance,
                                  null,
                                  (enDistanceUnits)(mLoc.DistanceUnit - 1),
                                  enROICalculationMode.Traditional,
                                  0,
                                  enHighPassFilter.Disabled,
                                  progressIndicator).GetAwaiter();

          // The dialog stays modal while the calculation runs. GetResult afterwards waits for the
          // task and rethrows any exception it raised.
          dr = _processingDialog.ShowDialog();
          retryCalcs.GetResult();
        }

        if (dr == DialogResult.OK)
        {
          if (!shiftOverlap) //If no shift overlap, get coverage info for display in DisplacementDisplay 
          {
            stereoProcDisp.GetFeatureInfo(out coverageType, out coverageNum, out coverageNumX, out coverageGoodNum,
              out coveragePctOverThreshold, out bestTrackingPtsGrp1, out bestTrackingPtsGrp2);
          }
          else //If shift overlap, get some coverage info for display in DisplacementDisplay
          {
            // After a retry, the single-camera X, Y and errors replace the stereo waveforms. Z and
            // the right-camera waveforms keep their stereo values.
            procDisp.GetWaveform(out wfrmX, out wfrmY, out errors, out distance, out history, out distanceUnits);
            procDisp.GetFeatureInfo(out coverageType, out coverageNum, out coverageNumX);
          }
        }
      }
      else
      {
        // Non-AI acquisitions use only the primary ROI, normalized to the frame size.
        var tmpRect = Rectangle.Round(mLoc.CalcROI);
        tmpRect = ROICalcContainer.NormalizeRoiRectForCalcs(tmpRect, new System.Drawing.Size((int)recProps.Width, (int)recProps.Height));

        // Any earlier dialog is disposed before a new one is created. Errors from Dispose are
        // ignored so that the calculation still runs.
        try { _processingDialog?.Dispose(); } catch { }
        _processingDialog = new GenericProcessingDlg("Performing Calculations...");
        _processingDialog.Invisibility = true;
        var progressIndicator = new Progress<int>(value => _processingDialog.UpdateProgress(value));
        var retCalcs = procDisp.PerformCalculationsAsync(
                                  imageFileAccess,
                                  recProps,
                                  null,
                                  tmpRect,
                                  mLoc.Distance,
                                  null,
                                  (enDistanceUnits)(mLoc.DistanceUnit - 1),
                                  enROICalculationMode.Traditional,
                                  0,
                                  enHighPassFilter.Disabled,
                                  progressIndicator).GetAwaiter();

        dr = _processingDialog.ShowDialog(_mainWindowForm);
        retCalcs.GetResult();
      }

      if (dr == DialogResult.OK)
      {
        // The single-camera path reads its waveforms only after the dialog returns OK; the AI path
        // has already filled them above.
        if (project.ModalTemplate.AcquisitionType != AcquisitionType.AI)
        {
          procDisp.GetWaveform(out wfrmX, out wfrmY, out errors, out distance, out history, out distanceUnits);
          procDisp.GetFeatureInfo(out coverageType, out coverageNum, out coverageNumX);
        }
      }
      else
      {
        // Nothing is added to mLoc on this path.
        return (dr == DialogResult.Abort) ? enResult.noTrackedPoints : enResult.error;
      }

      //Displacement below the amplitude cutoff is not valid
      float rangeX = 0, rangeY = 0;
      // A peak-to-peak range below 1e-5 drops the axis. For example, a waveform that stays at 0.3
      // throughout has a range of 0 and becomes null.
      if (wfrmX != null) rangeX = wfrmX.Max() - wfrmX.Min();
      if (wfrmY != null) rangeY = wfrmY.Max() - wfrmY.Min();
      if (rangeX < 1e-05f) wfrmX = null;
      if (rangeY < 1e-05f) wfrmY = null;

      enResult returnVal = enResult.ok;
      // A stereo project also requires a Z waveform, so a stereo result that fell back to the
      // single-camera retry with no Z is invalid.
      if (wfrmX == null || wfrmY == null || (project.IsStereo && wfrmZ == null))
        returnVal = enResult.invalid;

      float sampleRateOut = (float)recProps.EffectiveFramerate;

      OpticalTriax newOpticalTriax = new OpticalTriax();
      newOpticalTriax.Timestamp = timestamp;
      if (wfrmX != null)
      {
        newOpticalTriax.wfrmX = wfrmX;
        // The raw float waveform is kept as it is. The double copy is negated, so a sample of 0.25
        // is stored in X as -0.25.
        newOpticalTriax.X = Array.ConvertAll(wfrmX, x => (double)(x));

        newOpticalTriax.X = ScaleArray(newOpticalTriax.X, -1);
      }
      if (wfrmY != null)
      {
        newOpticalTriax.wfrmY = wfrmY;
        newOpticalTriax.Y = Array.ConvertAll(wfrmY, x => (double)(x));

        newOpticalTriax.Y = ScaleArray(newOpticalTriax.Y, -1);
      }
      if (wfrmZ != null)
      {
        newOpticalTriax.wfrmZ = wfrmZ;
        newOpticalTriax.Z = Array.ConvertAll(wfrmZ, x => (double)(x));

        newOpticalTriax.Z = ScaleArray(newOpticalTriax.Z, -1);
      }
      if (errors != null)
      {
        newOpticalTriax.errors = errors;
      }

      // Right-camera waveforms are kept only for stereo projects.
      if (project.IsStereo)
      {
        if (wfrmXR != null)
          newOpticalTriax.wfrmXRight = wfrmXR;
        if (wfrmYR != null)
          newOpticalTriax.wfrmYRight = wfrmYR;
      }

      mLoc.OpticalTriaxes.Add(newOpticalTriax);

      return returnVal;
    }
    /// <summary>
    /// Uses the same acquisition sequence as ComputeOpticalTriax but does not touch mLoc. It
    /// returns the triax with only the float waveforms set, or null when the dialog does not end
    /// with OK.
    /// </summary>
    public static OpticalTriax ComputeFilteredOpticalTriax(QUAVIREX_log logger, Form parent, ModalProjectStruct project, 
        ImageFileAccess imageFileAccess, RecordingProperties recProps, MeasurementLocationStruct mLoc, DateTime timestamp)
    {
      ProcessDisplacement procDisp = new ProcessDisplacement(logger);
      procDisp.Invisibility = true;
      StereoDispCalcs stereoProcDisp = new StereoDispCalcs(logger);
      float[] wfrmX = null;
      float[] wfrmY = null;
      float[] wfrmXR = null;
      float[] wfrmYR = null;
      float[] wfrmZ = null;
      bool[] errors = null;

      // Coverage options
      int coverageType = -1;
      float coverageNum = -1;
      float coverageNumX = -1;
      float coverageGoodNum = -1;
      float coveragePctOverThreshold = -1;
      System.Drawing.PointF[][] bestTrackingPtsGrp1 = null;
      System.Drawing.PointF[][] bestTrackingPtsGrp2 = null;
      double distance = 0;
      string history = null;
      enDistanceUnits distanceUnits = default(enDistanceUnits);
      DialogResult dr;

      if (project.ModalTemplate.AcquisitionType == AcquisitionType.AI)
      {
        dr = DialogResult.OK;
        ushort[] imageX1Bits;
        ushort[] imageY1Bits;
        byte[] imgXBytes, imgYBytes;
        DateTime tm0, tm1;
        imageFileAccess.ReadImagePair(0, recProps, out tm0, out tm1, out imageX1Bits, out imageY1Bits, true,
            out imgXBytes, out imgYBytes);

        var image1 = new Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>((int)recProps.Width, (int)recProps.Height);
        image1.Bytes = imgXBytes;
        Bitmap left = image1.ToBitmap();
        image1.Bytes = imgYBytes;
        Bitmap right = image1.ToBitmap();

        var ROI = Rectangle.Round(mLoc.CalcROI);
        var SndROI = Rectangle.Round(mLoc.SecondaryROI);
        ROI = ROICalcContainer.NormalizeRoiRectForCalcs(ROI, new System.Drawing.Size((int)recProps.Width, (int)recProps.Height));
        SndROI = ROICalcContainer.NormalizeRoiRectForCalcs(SndROI, new System.Drawing.Size((int)recProps.Width, (int)recProps.Height));

        bool shiftOverlap = false;

        try { _processingDialog?.Dispose(); } catch { }
        _processingDialog = new GenericProcessingDlg("Performing Calculations...");
        _processingDialog.Invisibility = true;
        var progressIndicator = new Progress<int>(value => _processingDialog.UpdateProgress(value));

        var results = stereoProcDisp.PerformStereoCalculations(imageFileAccess, 0, ROI, left, SndROI, right,
            recProps, mLoc.Distance, (enDistanceUnits)(mLoc.DistanceUnit - 1), ShowMessage, progressIndicator,
            enHighPassFilter.Disabled, 0, recProps.TotalNumImages - 1, false, 0).GetAwaiter().GetResult();

        dr = _processingDialog.ShowDialog();

        if (results.DisplacementCalculationsResult == Result.Success)
        {
          wfrmX = results.WaveformXLeft;
          wfrmY = results.WaveformYLeft;
          wfrmXR = results.WaveformXRight;
          wfrmYR = results.WaveformYRight;
          wfrmZ = results.WaveformZ;
          errors = results.Error;
        }

        if (dr == DialogResult.Retry)
        {
          shiftOverlap = true;
          ROI.Offset(-recProps.StereoOverlapRonL.X, -recProps.StereoOverlapRonL.Y);
          try { _processingDialog?.Dispose(); } catch { }
          // On retry this dialog keeps its default visibility and is shown with the main window as
          // its owner.
          _processingDialog = new GenericProcessingDlg("Retrying Calculations...");
          progressIndicator = new Progress<int>(value => _processingDialog.UpdateProgress(value));
          var retryCalcs = procDisp.PerformCalculationsAsync(
                                  imageFileAccess,
                                  recProps,
                                  null,
                                  ROI,
                                  mLoc.Distance,
                                  null,
                                  (enDistanceUnits)(mLoc.DistanceUnit - 1),
                                  enROICalculationMode.Traditional,
                                  0,
                                  enHighPassFilter.Disabled,
                                  progressIndicator).GetAwaiter();

          dr = _processingDialog.ShowDialog(_mainWindowForm);
          retryCalcs.GetResult();
        }

        if (dr == DialogResult.OK)
        {
          if (!shiftOverlap) //If no shift overlap, get coverage info for display in DisplacementDisplay 
          {
            stereoProcDisp.GetFeatureInfo(out coverageType, out coverageNum, out coverageNumX, out coverageGoodNum,
              out coveragePctOverThreshold, out bestTrackingPtsGrp1, out bestTrackingPtsGrp2);
          }
          else //If shift overlap, get some coverage info for display in DisplacementDisplay
          {
            procDisp.GetWaveform(out wfrmX, out wfrmY, out errors, out distance, out history, out distanceUnits);
            procDisp.GetFeatureInfo(out coverageType, out coverageNum, out coverageNumX);
          }
        }
      }
      else
      {
        var tmpRect = Rectangle.Round(mLoc.CalcROI);
        tmpRect = ROICalcContainer.NormalizeRoiRectForCalcs(tmpRect, new System.Drawing.Size((int)recProps.Width, (int)recProps.Height));

        try { _processingDialog?.Dispose(); } catch { }
        _processingDialog = new GenericProcessingDlg("Performing Calculations...");
        var progressIndicator = new Progress<int>(value => _processingDialog.UpdateProgress(value));
        var retCalcs = procDisp.PerformCalculationsAsync(
                                  imageFileAccess,
                                  recProps,
                                  null,
                                  tmpRect,
                                  mLoc.Distance,
                                  null,
                                  (enDistanceUnits)(mLoc.DistanceUnit - 1),
                                  enROICalculationMode.Traditional,
                                  0,
                                  enHighPassFilter.Disabled,
                                  progressIndicator).GetAwaiter();

        dr = _processingDialog.ShowDialog(_mainWindowForm);
        retCalcs.GetResult();
      }

      if (dr == DialogResult.OK)
      {
        if (project.ModalTemplate.AcquisitionType != AcquisitionType.AI)
        {
          // Only single-camera acquisitions read their waveforms here.
          procDisp.GetWaveform(out wfrmX, out wfrmY, out errors, out distance, out history, out distanceUnits);
          procDisp.GetFeatureInfo(out coverageType, out coverageNum, out coverageNumX);
        }
      }
      else
      {
        return null;
      }

      //Displacement below the amplitude cutoff is not valid
      float rangeX = 0, rangeY = 0;
      if (wfrmX != null) rangeX = wfrmX.Max() - wfrmX.Min();
      if (wfrmY != null) rangeY = wfrmY.Max() - wfrmY.Min();
      // The same 1e-5 cutoff as in ComputeOpticalTriax, but here an invalid result still returns a
      // triax with the flat axes left unset.
      if (rangeX < 1e-05f) wfrmX = null;
      if (rangeY < 1e-05f) wfrmY = null;

      OpticalTriax newOpticalTriax = new OpticalTriax();
      newOpticalTriax.Timestamp = timestamp;
      if (wfrmX != null)
      {
        newOpticalTriax.wfrmX = wfrmX;
      }
      if (wfrmY != null)
      {
        newOpticalTriax.wfrmY = wfrmY;
      }
      if (wfrmZ != null)
      {
        newOpticalTriax.wfrmZ = wfrmZ;
      }
      if (errors != null)
      {
        newOpticalTriax.errors = errors;
      }

      if (project.IsStereo)
      {
        if (wfrmXR != null)
        {
          newOpticalTriax.wfrmXRight = wfrmXR;
        }
        if (wfrmYR != null)
        {
          newOpticalTriax.wfrmYRight = wfrmYR;
        }
      }

      return newOpticalTriax;
    }

    /// <summary>
    /// Recomputes optical data only for locations whose change flags include Added, Tracking or
    /// TransformChanged. For example, a change flagged Added|Tracking qualifies, while one flagged
    /// with none of these is skipped.
    /// </summary>
    public static void UpdateMeasurementLocationOpticalData(QUAVIREX_log logger, Form parent, ModalProjectStruct project)
    {
      // With an empty change list there is nothing to recompute.
      if (MeasLocChangeManager.Instance.ChangeCount <= 0)
      {
        // No changes
        return;
      }

      ImageFileAccess ima;
      float sampleRate = (float)project.DataAcquisition.AnalysisSampleRate;
      List<string> associatedRecordings = project.GetAssociatedRecordings();

      ima = new ImageFileAccess();

      foreach (MeasLocChange measLocChange in MeasLocChangeManager.Instance.MeasLocChanges)
      {
        // Entries whose item type is not a measurement location are skipped.
        if (measLocChange.MeasLoc.ItemType == ItemType.MeasurementLocation)
        {
          if ((measLocChange.Change.HasFlag(enMeasLocChangeType.Added)) ||
            (measLocChange.Change.HasFlag(enMeasLocChangeType.Tracking)) ||
            (measLocChange.Change.HasFlag(enMeasLocChangeType.TransformChanged)))
          {
            // The location must still exist in the project; a change recorded for a location that
            // can no longer be found by Id is ignored.
            if (project.FindMeasurementLocation(measLocChange.MeasLoc.Id) != null)
            {
              UpdateMeasLocOpticalData(logger, parent, project, measLocChange.MeasLoc);
            }
          }

        }  // End if (measLocChange.MeasLoc.ItemType == ItemType.MeasurementLocation)
      } //End foreach MeasLocChangeManager.Instance.MeasLocChanges
    }

    /// <summary>
    /// Rebuilds a location's optical triaxes from scratch, with at most one triax per associated
    /// recording. Recordings that fail to open, or whose calculation is cancelled or fails,
    /// contribute nothing.
    /// </summary>
    public static void UpdateMeasLocOpticalData(QUAVIREX_log logger, Form parent, ModalProjectStruct project,
      MeasurementLocationStruct measLoc)
    {
      // Only remove data from a node if its not an event cluster - expensive to update
      if (measLoc.ItemType != QUAVIREX.Modal.Structs.ItemType.MeasurementLocation)
        return;

      ImageFileAccess ima;
      float sampleRate = (float)project.DataAcquisition.AnalysisSampleRate;
      List<string> associatedRecordings = project.GetAssociatedRecordings();

      // Clearing before the loop ensures that the list afterwards holds only triaxes from this
      // pass.
      measLoc.OpticalTriaxes.Clear();

      ima = new ImageFileAccess();

      RecordingProperties recProps;
      DateTime timestamp = default(DateTime);
      ushort[] imageXBits = null, imageYBits = null;
      byte[] imgXBytes = null, imgYBytes = null;
      foreach (string recording in associatedRecordings)
      {
        // A return value of 0 means the file opened, and only then is it read and later closed.
        if (ima.OpenImageFile(recording, out recProps) == 0)
        {
          // Frame 0 is read only to obtain the recording timestamp that is stamped on the new
          // triax. Stereo files are read as a pair and others as a single image.
          if (recProps.IsStereo)
          {
            ima.ReadImagePair(0, recProps, out timestamp, out _, out imageXBits, out imageYBits,
              false, out imgXBytes, out imgYBytes);
          }
          else
          {
            ima.ReadImage(0, recProps, out timestamp, out imageYBits, false, out imgYBytes);
          }
          // The sample rate argument is passed through unchanged.
          ComputeOpticalTriax(logger, parent, project, ima, recProps, measLoc, timestamp, sampleRate);
          ima.CloseImageFile();
        }
      }

    }

    private static void UpdateFilteredDisplacementData(ModalProjectStruct project)
    {
      // Every change is processed, whatever its type or flags, so cached filtered data is dropped
      // even for changes that were not recomputed.
      foreach (MeasLocChange measLocChange in MeasLocChangeManager.Instance.MeasLocChanges)
      {
        UpdateFiltDisplData(project, measLocChange.MeasLoc);
      }

    }

    /// <summary>
    /// Delete calculation for modeshapes and aligned modeshapes, which will
    /// be recalculated the next time they are drawn.
    /// </summary>
    /// <param name="project"></param>
    /// <param name="measLoc"></param>
    public static void UpdateFiltDisplData(ModalProjectStruct project, MeasurementLocationStruct measLoc)
    {
      // Modeshapes
      foreach (ModeShape modeShape in project.ModeShapes)
      {
        // Removing the entry keyed by the location Id forces that location's filtered triax to be
        // rebuilt the next time it is needed. Mode shapes with no entry are left as they are.
        if (modeShape.FilteredOpticalTriaxes.ContainsKey(measLoc.Id))
        {
          modeShape.FilteredOpticalTriaxes.Remove(measLoc.Id);
        }
      }
      // Aligned ModeShapes
      foreach (ModeShape alignedModeShape in project.AlignedModeShapes)
      {
        if (alignedModeShape.FilteredOpticalTriaxes.ContainsKey(measLoc.Id))
        {
          alignedModeShape.FilteredOpticalTriaxes.Remove(measLoc.Id);
        }
      }
    }

    /// <summary>
    /// Throws when the main window form is missing, disposed or without a handle, because the
    /// processing dialogs need it as their owner.
    /// </summary>
    public static void ProcessChangedMeasurementLocations(ModalProjectStruct project)
    {
      if (_mainWindowForm == null || _mainWindowForm.IsDisposed || !_mainWindowForm.IsHandleCreated)
      {
        throw new Exception("ModalDisplacement.ProcessChangedMeasurementLocations - invalid _mainWindowForm");
      }
      if (MeasLocChangeManager.Instance.ChangeCount > 0)
      {
        // The spinner is switched on before the synchronous, dialog-driven recomputation and
        // switched off only at the end.
        AppControl.Instance.NotifyEnableSpinner(true,
          "ModalDisplacement.ProcessChangedMeasurementLocations");

        // Optical data must be recomputed before the filtered caches are dropped and before the
        // project is told its locations changed.
        UpdateMeasurementLocationOpticalData(MainModalForm.GetLogger(), _mainWindowForm, project);
        UpdateFilteredDisplacementData(project);
        project.MeasurementLocationChanged();

        // The change list is cleared only after both update passes have enumerated it. Clearing it
        // earlier would skip the recomputation and the cache invalidation.
        MeasLocChangeManager.Instance.ClearChangeList();
        // the plots show the new data
        MeasLocChangeManager.Instance.NotifyMeasLocChanged();

        // The template is stamped with the current calculation version once the recomputation is
        // done.
        project.ModalTemplate.CalculationVersion = ModalProjectStruct.CurrentCalculationVersion;

        AppControl.Instance.NotifyEnableSpinner(false,
          "ModalDisplacement.ProcessChangedMeasurementLocations");

      }
    }
  }
}
