/*
 * Helpers for recording and export files. They pick the next unused recording name by scanning a
 * directory and adding two-digit counters, and build "_modifier_NN" variants of a path that avoid
 * existing files and an exclusion list. They also ask WMI whether a path's drive is external or
 * USB, and add up file and directory sizes in bytes. The methods share no state apart from the
 * public unit constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;

namespace LorraRex
{
    /// <summary>
    /// Static helper functions for working with files.
    /// </summary>
    public static class FileHelpers
    {
        /// <summary>
        /// Byte-unit multipliers; these are public static fields, not constants, so any caller can
        /// reassign them.
        /// </summary>
        public static long BytesPerKB = 1024;
        public static long BytesPerMB = 1024 * 1024;
        public static long BytesPerGB = 1024 * 1024 * 1024;

        /// <summary>
        /// Strips a trailing "_NN" from the previous name to get a prefix, then tries the bare
        /// prefix, then prefix_01, prefix_02 and so on until no file in the directory starts with
        /// the candidate. For example, "rec_03" gives prefix "rec", and the counter restarts at 1
        /// instead of continuing from 03.
        /// </summary>
        public static string GetNextFilename(string strPrev, string recordingDirectory)
        {
            string[] filenames = new string[0];

            // Any directory error is swallowed, leaving filenames empty, so the bare prefix is
            // returned unchecked.
            try
            {
                if (!Directory.Exists(recordingDirectory))
                {
                    Directory.CreateDirectory(recordingDirectory);
                }
                filenames = Directory.GetFiles(recordingDirectory);
            }
            catch
            {
            }

            string strPrefix;
            // With no previous name, the current date becomes the prefix.
            if (strPrev == string.Empty)
            {
                strPrefix = DateTime.Now.ToString("yyyy-MM-dd");
            }
            else if (strPrev.Length > 3 && strPrev[strPrev.Length - 3] == '_')
            {
                int n = -1;

                // The suffix is stripped only when the last two characters parse as an integer;
                // otherwise the whole previous name is kept as the prefix.
                if (int.TryParse(strPrev.Substring(strPrev.Length - 2, 2), out n))
                {
                    strPrefix = strPrev.Substring(0, strPrev.Length - 3);
                }
                else
                {
                    strPrefix = strPrev;
                }
            }
            else
            {
                strPrefix = strPrev;
            }

            string strNext = strPrefix;
            int iCount = 0;
            bool bFound;

            do
            {
                if (iCount > 0)
                {
                    // "D2" pads to two digits ("_01"); from 100 on the suffix simply grows to
                    // three digits.
                    string strCount = iCount.ToString("D2");
                    strNext = strPrefix + "_" + strCount;
                }

                bFound = false;

                foreach (string path in filenames)
                {
                    string fname = Path.GetFileNameWithoutExtension(path);

                    // This is a prefix match, so the bare "rec" is taken as used when "rec_01.wav"
                    // exists, and the search moves on to numbered candidates.
                    if (fname.StartsWith(strNext))
                    {
                        bFound = true;
                        // Bump the counter and rescan the whole list with the new candidate.
                        iCount++;
                        break;
                    }
                }
            } while (bFound);

            return strNext;
        }

        /// <summary>
        /// Produces dir\name_modifier[_NN].ext, skipping numbers already used on disk or in
        /// listExcludedNames. An existing modifier suffix is replaced rather than stacked:
        /// "photo_edit_02.jpg" with modifier "edit" first tries "photo_edit_03.jpg".
        /// </summary>
        public static string BuildIncrementedFilename(string originalPath, string modifier, List<string> listExcludedNames = null)
        {
            string extension = Path.GetExtension(originalPath);

            //Path.GetExtension() returns ".jpg" with dot included

            string dir = Path.GetDirectoryName(originalPath);

            //Path.GetDirectoryName returns the directory name without the '\' terminator

            string original = Path.GetFileNameWithoutExtension(originalPath);

            //Later down the line if there is an _## postfix then this is the number we append onto the file name

            int postfix = 0;

            //Remove any existing _##_modifier postfixes
            int modifierIndex = original.LastIndexOf("_" + modifier);

            // Only a modifier directly followed by at most one "_NN" part counts. For
            // "photo_edit_02", modifierIndex is 5 and the last underscore is at 10, and 10 - 5
            // equals "edit".Length + 1.
            if (modifierIndex >= 0)
            {
                int underscorePos = original.LastIndexOf('_');

                if (underscorePos > modifierIndex)
                {
                    if (underscorePos - modifierIndex == modifier.Length + 1)
                    {
                        int tmp;

                        //We don't know if the string following the modifier postfix is already an _##-like string
                        if (int.TryParse(original.Substring(underscorePos + 1), out tmp))
                        {
                            //Set the postfix to the integer we just parsed and add one for the new modifier postfix
                            postfix = tmp + 1;

                            //Remove the _##_modifier postfix from our name so we can append the new _##_modifier postfix
                            original = original.Substring(0, modifierIndex);
                        }
                    }
                }
                else if (underscorePos == modifierIndex)
                {
                    //We have a file of form filename_modifier
                    postfix = 1;
                    // For "photo_edit", both indexes are 5, so numbering starts at 01 and the name
                    // becomes "photo_edit_01".
                    original = original.Substring(0, modifierIndex);
                }
            }

            string filename = original + "_" + modifier;
            string filepath;

            // Loops until a candidate is neither on disk nor excluded; there is no upper bound on
            // postfix.
            while (true)
            {
                // Postfix 0 means the unnumbered name "name_modifier.ext".
                filepath = postfix == 0 ?
                                Path.Combine(dir, filename) + extension :
                                Path.Combine(dir, filename) + "_" + postfix.ToString("D2") + extension;

                // Incremented before the checks so that every rejected candidate moves on to the
                // next number.
                postfix++;

                if (!File.Exists(filepath))
                {
                    // Filename is available on the system, but is it one of the excluded names?
                    if (listExcludedNames == null || listExcludedNames.Count == 0)
                        break;

                    bool alreadyInExportQueue = false;

                    foreach (string s in listExcludedNames)
                    {
                        // Excluded names are compared as whole paths, using ordinal,
                        // case-insensitive comparison.
                        if (string.Equals(s, filepath, StringComparison.OrdinalIgnoreCase))
                        {
                            alreadyInExportQueue = true;
                            break;
                        }
                    }

                    if (!alreadyInExportQueue)
                        break;
                }
            }

            return filepath;
        }

        /// <summary>
        /// Walks WMI from each physical disk to its partitions and on to their logical disks. When
        /// a logical disk's DeviceID (such as "E:") equals the path's root, the disk counts as
        /// external if its MediaType mentions "external" or its InterfaceType mentions "usb".
        /// </summary>
        public static bool IsFileOnExternalDisk(string filepath)
        {
            bool isExternal = false;

            //Remove backslash from root since the device ID is a path without a backslash suffix
            string root = Path.GetPathRoot(filepath).TrimEnd(new char[] { '\\' });

            foreach (var item in new ManagementObjectSearcher("select DeviceID, MediaType,InterfaceType from Win32_DiskDrive").Get())
            {
                foreach (var Mitem in new ManagementObjectSearcher(string.Format("associators of {{Win32_DiskDrive.DeviceID='{0}'}} where AssocClass = Win32_DiskDriveToDiskPartition", item["DeviceID"])).Get())
                {
                    if (Mitem != null)
                    {
                        foreach (var Qitem in new ManagementObjectSearcher(string.Format("associators of {{Win32_DiskPartition.DeviceID='{0}'}} where AssocClass= Win32_LogicalDiskToPartition", Mitem["DeviceID"])).Get())
                        {
                            if (Qitem != null)
                            {
                                // Looks up the logical disk by name and reads the DeviceID of the
                                // first result.
                                var result = new ManagementObjectSearcher(string.Format("select DeviceID from Win32_LogicalDisk where Name='{0}'", Qitem["Name"])).Get().GetEnumerator();

                                result.MoveNext();

                                string s = result.Current["DeviceID"].ToString();

                                //Device IDs are compared case-insensitively
                                if (root.ToLowerInvariant().Equals(s.ToLowerInvariant()))
                                {
                                    if (item["MediaType"].ToString().ToLowerInvariant().Contains("external") ||
                                        item["InterfaceType"].ToString().ToLowerInvariant().Contains("usb"))
                                    {
                                        isExternal = true;
                                        // This leaves only the innermost loop; the outer loops
                                        // keep running, but isExternal cannot return to false.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return isExternal;
        }

        public static long FileSize(string filePath)
        {
            // FileInfo.Length throws when the file does not exist.
            return new System.IO.FileInfo(filePath).Length;
        }

        /// <summary>
        /// Returns 0 for a missing directory; otherwise it returns the recursive total of all file
        /// lengths beneath it.
        /// </summary>
        public static long DirectorySize(string directoryPath)
        {
            if (Directory.Exists(directoryPath) == false)
            {
                return 0;
            }
            return DirSize(new DirectoryInfo(directoryPath));
        }

        /// <summary>
        /// Sums the lengths of the files directly in d, then recurses into each subdirectory, so
        /// the whole tree is counted.
        /// </summary>
        private static long DirSize(DirectoryInfo d)
        {
            long size = 0;

            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                size += fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                size += DirSize(di);
            }

            return size;
        }
    }
}
