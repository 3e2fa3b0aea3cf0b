using System;
using System.IO;
using QUAVIREX.Common;

namespace ImageAccess
{
    /// <summary>
    /// Static helpers that find out whether a recording is standalone or belongs to a modal
    /// project, and bring old recording headers up to the current struct version.
    /// </summary>
    public class ValidateRecording
    {
        /// <summary>
        /// Finds the first recording in the folder that belongs to the given modal project and updates it,
        /// together with every other recording of the project, to the latest formats.
        /// 
        /// This routine will be called from most downloading and viewing routines in modules.  It should only take
        /// a substantial amount of time when the recording is from a previous version.
        /// </summary>
        public static void UpdateModalProject(string filePath)
        {
            // generate path to .mdl from path to .quavirex
            int DotPos = filePath.LastIndexOf(".");
            // A path with no dot cannot be turned into a project folder name, so nothing is
            // updated.
            if (DotPos < 0)
            { //shouldn't ever happen
                return;
            }

            // The project folder is the path minus its last extension, e.g. "D:\Data\Bridge.mdl"
            // becomes "D:\Data\Bridge".
            string strMdlFolder = filePath.Substring(0, DotPos);
            if (Directory.Exists(strMdlFolder))
            {
                string[] mdlFiles = Directory.GetFiles(strMdlFolder, "*.quavirex");
                // An empty project folder is left alone and nothing is updated.
                if (mdlFiles.Length > 0)
                {
                    // Only one recording is passed on. UpdateRecording finds the rest of the
                    // project through IsRecordingModal, so any file of the folder is enough.
                    UpdateRecording(mdlFiles[0]);
                }
            }
        }

        /// <summary>
        /// Checks recording (QUAVIREX file), including every recording of the modal project if recording is modal, and updates to latest formats.
        /// </summary>
        /// <param name="filePath">Path to recording that needs to be updated (either .mdl* file or .quavirex* file of any modal recording).</param>
        public static void UpdateRecording(string filePath)
        {// if modal, every quavirex file in the mdl folder will be validated
            // Modal siblings are validated with isModalRecording set, so their acquisition device
            // can be corrected. A standalone file only gets its struct version raised.
            if (IsRecordingModal(filePath, out string[] siblings))
            {
                foreach (string mdlSibling in siblings)
                {
                    ValidateRecordingHeader(mdlSibling, true);
                }
            }
            else
            {
                ValidateRecordingHeader(filePath);
            }
        }
        /// <summary>
        /// Determines if recording is a standalone recording or part of a modal project.
        /// </summary>
        /// <param name="filePath">Path to recording that needs to be updated (either .mdl* file or .quavirex* file of any modal recording).</param>
        /// <param name="siblings">The array to fill with path(s) to all recordings in modal project if recording is modal.</param>
        /// <returns>True if recording is part of modal project, false if standalone.</returns>
        public static bool IsRecordingModal(string filePath, out string[] siblings)
        {   
            // Callers must rely on siblings only when the method returns true. It can be left
            // filled on a false return.
            siblings = null;
            string recFile = Path.GetFileNameWithoutExtension(filePath);

            // "Bridge_001_HDR" gives separatorLocation 6, so the project file name becomes
            // "Bridge.mdl".
            int separatorLocation = recFile.LastIndexOf("_001_HDR");
            if (separatorLocation < 0)
            {// rec name doesn't end in "_001_HDR"
                separatorLocation = recFile.LastIndexOf('_');
                if (separatorLocation == -1)
                {// not modal
                    return false;
                }
                // The name must end in exactly three characters after the underscore. For
                // "Bridge_002" (length 10) the underscore is at 6, which is 10 - 4.
                if (separatorLocation != (recFile.Length - 4))
                {// rec name doesn't end in "_nnn"
                    return false;
                }
                // else rec name ends in "_nnn" where nnn are digits
                string extension = recFile.Substring(separatorLocation + 1); // "nnn"
                if (!IsDigitsOnly(extension))
                {// rec name doesn't end in "_nnn" where nnn are digits
                    return false;
                }
            }
            // else  rec name end in "_001_HDR"
            // else rec name ends in "_nnn" where nnn are digits
            string mdlFile = recFile.Substring(0,separatorLocation) + ".mdl"; // "..._001_HDR.quavirex" => "....mdl"
            // A recording of a project lies in a folder whose parent holds the matching .mdl file.
            string dir = Path.GetDirectoryName(filePath); // "C:\Program Files\Recording File Name"
            if (!Directory.Exists(dir))
            {// Recording file is not in a .rec folder
                return false;
            }

            // Every .quavirex file in the recording's folder counts as a sibling, whatever its
            // name, and this includes filePath itself.
            siblings = Directory.GetFiles(dir, "*.quavirex");
            // check for folder "Project File Name.mdl" which contains .quavirex file(s)
            string parentDir = Path.GetDirectoryName(dir); // "C:\Program Files"
            if (!Directory.Exists(parentDir))
            {// Recording file is not in a .rec folder
                return false;
            }

            // Without a .mdl file of the derived name in the parent folder, the recording is
            // treated as standalone even if its name matches the pattern.
            if (Directory.GetFiles(parentDir, mdlFile).Length < 1)
            {// There is no matching modal project file
                return false;
            }

            return true;
        }
        /// <summary>
        /// Checks if the provided string contains characters other than 0-9.
        /// </summary>
        /// <param name="str">The string to check.</param>
        /// <returns> True if str contains only digits 0-9, false if there is at least one character that is not 0-9.</returns>
        private static bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Updates the specified recording to match the current structVersion, and transfer values as necessary.
        /// 
        /// Warning: Current will also update the date modified of the recording.
        /// </summary>
        /// <param name="filePath">The path to the recording.</param>
        /// <returns>True on success, false on failure to open the recording.</returns>
        public static bool ValidateRecordingHeader(string filePath, bool isModalRecording = false)
        {
            // Opening reads the header into RecProperties. All later decisions come from that
            // snapshot, not from the values just written.
            ImageFileAccess IFAobj = new ImageFileAccess();
            byte openResult = IFAobj.OpenImageFile(filePath, out RecordingProperties RecProperties);
            string fileName = Path.GetFileName(filePath);
            if (openResult != 0)
            {
                return false;
            }

            bool success = false;
            // Any nonzero struct version is taken as already up to date. Only version 0 headers
            // are changed.
            if (RecProperties.StructVersion > 0)
            {
                success = true; // no need to update, so we're done
            }
            else if (isModalRecording == false)
            {
                // Standalone recording must be updated by reading from header values, and rewriting header
                IFAobj.UpdateHeaderFileStructVersion(RecordingProperties.CURRENT_STRUCT_VERSION);

                // update recording
                success = true;
            }
            else
            { //recording is part of modal project

                // The struct version is set to 0 in old recordings to indicate
                // that the information in the var framerate field may need to be
                // converted for the new field

                if ((RecProperties.CameraModel == enCameraModel.enModelUnknown)
                    && (RecProperties.AcquisitionDevice != enAcquisitionDevice.Modal_M))
                {
                    // A modal recording with an unknown camera model is assigned the M project
                    // device.
                    IFAobj.UpdateHeaderFileAcquisitionDevice(enAcquisitionDevice.Modal_M);
                }
                // This test cannot also match a recording changed by the line above, because the
                // camera model differs, so at most one device update happens.
                if ((RecProperties.CameraModel == enCameraModel.enModalAuto) || (RecProperties.CameraModel == enCameraModel.enModalMega4Auto))
                {
                    if (RecProperties.AcquisitionDevice != enAcquisitionDevice.Modal_MA)
                    {
                        IFAobj.UpdateHeaderFileAcquisitionDevice(enAcquisitionDevice.Modal_MA);
                    }
                }

                // The struct version is only ever raised, never lowered.
                if (RecProperties.StructVersion < RecordingProperties.CURRENT_STRUCT_VERSION)
                {
                    IFAobj.UpdateHeaderFileStructVersion(RecordingProperties.CURRENT_STRUCT_VERSION);
                }
                success = true; // no need to update, so we're done
            }

            // The file is closed on both update paths, so header writes made above happen before
            // this method returns.
            IFAobj.CloseImageFile();
            return success;
        }
    }
}
