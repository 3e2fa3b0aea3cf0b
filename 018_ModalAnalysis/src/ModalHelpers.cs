/*
 * Static helpers for the modal analysis code. One checks whether a stored measurement location
 * describes the same region of interest as an on-screen Roi. Three translate orientation and
 * distance-unit values between the modal enums and the common enums. The last renames a saved
 * project together with its recordings. The helpers share no state; RenameProject keeps its own
 * undo lists so that a failure part way through restores the earlier names before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ImageAccess;
using LorraRex;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Common;

namespace ModalAnalysis
{
    public class ModalHelpers
    {
    /// <summary>
    /// Returns true only when all of these hold: the rotations are the same; the Roi's image
    /// rectangle equals the location's display ROI for the given image source; a stereo location
    /// goes with a StereoRoi and a non-stereo one with a plain Roi; and, for stereo, the secondary
    /// rectangle equals SecondaryROI. X, Y, Width and Height are compared exactly.
    /// </summary>
    public static bool MeasurementLocationMatchesRoi(MeasurementLocationStruct mLoc, Roi roi, ImageSourceType imgSource, FrameOrientation imgOrient)
    {
        if (mLoc.Rotation != imgOrient)
        {
            return false;
        }
        RectSurrogate rectSurrogate = (RectSurrogate)((Annotation)roi).ImageRectangle;
        RectSurrogate displayROI = mLoc.GetDisplayROI(imgSource);
        if (rectSurrogate.X != displayROI.X || rectSurrogate.Y != displayROI.Y || rectSurrogate.Width != displayROI.Width || rectSurrogate.Height != displayROI.Height)
        {
            return false;
        }

        // The as cast yields null for a non-stereo Roi, so the null tests below make the stereo
        // check work in both directions.
        StereoRoi asStereoRoi = roi as StereoRoi;
        if (mLoc.AcquisitionType == AcquisitionType.Stereo && asStereoRoi == null ||
            mLoc.AcquisitionType != AcquisitionType.Stereo && asStereoRoi != null)
        {
            return false;
        }

        if (asStereoRoi != null)
        {
            rectSurrogate = (RectSurrogate)((Annotation)asStereoRoi.SecondaryRoi).ImageRectangle;
            if (rectSurrogate.X != mLoc.SecondaryROI.X || rectSurrogate.Y != mLoc.SecondaryROI.Y || rectSurrogate.Width != mLoc.SecondaryROI.Width || rectSurrogate.Height != mLoc.SecondaryROI.Height)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Both NotRotated and Identity map to NotRotated; any other value throws.
    /// </summary>
    public static enFrameOrientation ToCommonFrameOrientation(FrameOrientation modalFrameOrientation)
    {
      switch (modalFrameOrientation)
      {
        case FrameOrientation.NotRotated:
        case FrameOrientation.Identity:
          return enFrameOrientation.NotRotated;
        case FrameOrientation.RotateClockwise:
          return enFrameOrientation.RotateClockwise;
        case FrameOrientation.Rotate180:
          return enFrameOrientation.Rotate180;
        case FrameOrientation.RotateCounterClockwise:
          return enFrameOrientation.RotateCounterClockwise;
        default:
          throw new Exception("Content_Configure.ToCommonFrameOrientation - Unsupported modalFrameOrientation specified");
      }
    }

    /// <summary>
    /// Not a strict inverse of ToCommonFrameOrientation: NotRotated comes back as Identity, and an
    /// unlisted value falls through to NotRotated instead of throwing.
    /// </summary>
    public static FrameOrientation FromCommonFrameOrientation(enFrameOrientation frameOrientation)
    {
      switch (frameOrientation)
      {
        case enFrameOrientation.NotRotated:
          return FrameOrientation.Identity;
        case enFrameOrientation.RotateClockwise:
          return FrameOrientation.RotateClockwise;
        case enFrameOrientation.Rotate180:
          return FrameOrientation.Rotate180;
        case enFrameOrientation.RotateCounterClockwise:
          return FrameOrientation.RotateCounterClockwise;
      }
      return FrameOrientation.NotRotated;
    }

    public static enDistanceUnits ToCommonDistanceUnit(DistanceUnit unit)
    {
      switch (unit)
      {
        case DistanceUnit.English:
          return enDistanceUnits.English;
        case DistanceUnit.Metric:
          return enDistanceUnits.Metric;
        default:
          throw new Exception("ModalHelpers.ToCommonDistanceUnit - unspecified unit");
      }
    }

    /// <summary>
    /// Renames a saved project to newFileName (beside its old file): its recording folder, the
    /// recordings in it that carry the project's name (header, folder and files of each), and the
    /// names the project file keeps of them. Returns the project under its new name, and the
    /// recordings' old and new paths for the hierarchy. On failure what was moved is moved back
    /// and the exception goes to the caller.
    /// </summary>
    public static ModalProjectStruct RenameProject(ModalProjectStruct project, string newFileName, AppSettingsModal settings,
        QUAVIREX_log logger, out List<string> oldIds, out List<string> newIds)
    {
      string oldName = Path.GetFileNameWithoutExtension(project.FileName);
      string newName = Path.GetFileNameWithoutExtension(newFileName);
      string oldDir = project.RecordingDirectory;
      string newDir = Path.Combine(Path.GetDirectoryName(newFileName), newName);
      // Replaces only a leading match of the old name, ignoring case. With oldName Plant and
      // newName Mill, plant_run1.quavirex becomes Mill_run1.quavirex, while Run_Plant.quavirex and
      // null come back unchanged.
      Func<string, string> renamed = name => (name != null && name.StartsWith(oldName, StringComparison.OrdinalIgnoreCase)) ? newName + name.Substring(oldName.Length) : name;
      oldIds = new List<string>();
      newIds = new List<string>();
      List<string> movedFrom = new List<string>(), movedTo = new List<string>();
      bool dirMoved = false;

      try
      {
        if (Directory.Exists(oldDir))
        {
          // Files are renamed inside the old folder first, and newIds records where each will sit
          // once the folder moves. Each success goes onto the undo lists before the next attempt,
          // so the catch block knows exactly what to reverse.
          foreach (string file in Directory.GetFiles(oldDir, "*.quavirex"))
          {
            string target = Path.Combine(oldDir, renamed(Path.GetFileName(file)));
            if (target == file)
              continue;
            enRenameResult result = ImageFileAccess.RenameRecording(file, target);
            if (result != enRenameResult.Success)
              throw new IOException("Recording " + file + " could not be renamed: " + result);
            movedFrom.Add(file);
            movedTo.Add(target);
            oldIds.Add(file);
            newIds.Add(Path.Combine(newDir, Path.GetFileName(target)));
          }
          Directory.Move(oldDir, newDir);
          dirMoved = true;
        }

        // The template is built from the old project file path, and its recording names are
        // rewritten with the same rule so they match the renamed files.
        ModalTemplate template = ModalProjectStruct.CopyModalTemplate(project.FileName);
        foreach (ModalRecord record in template.ModalDataContainer)
          record.RecordingFileName = renamed(record.RecordingFileName);
        foreach (ModeShape modeShape in template.ModeShapes)
          modeShape.FilteredRecording = renamed(modeShape.FilteredRecording);
        foreach (ModeShape modeShape in template.AlignedModeShapes)
          modeShape.FilteredRecording = renamed(modeShape.FilteredRecording);

        ModalProjectStruct renamedProject = new ModalProjectStruct(newFileName, template, settings, logger);
        // The new file is saved before the old one is deleted, so a failed save leaves the old
        // project file in place.
        renamedProject.Save(null);
        File.Delete(project.FileName);
        return renamedProject;
      }
      catch (Exception)
      {
        // The folder goes back first because the movedTo paths point into oldDir; the file renames
        // are then undone newest first.
        if (dirMoved)
          Directory.Move(newDir, oldDir);
        for (int i = movedTo.Count - 1; i >= 0; i--)
          ImageFileAccess.RenameRecording(movedTo[i], movedFrom[i]);
        throw;
      }
    }
  }
}
