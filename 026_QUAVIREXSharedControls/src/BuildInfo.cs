using System;
using System.IO;
using System.Reflection;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// When a program's assembly was built.
    /// </summary>
    public static class BuildInfo
    {
        /// <summary>
        /// The time the build wrote the assembly's file, in the given time zone (UTC when none is
        /// given). The linker's header stamp is not a time in deterministic builds, so the file's
        /// time is taken.
        /// </summary>
        public static DateTime GetBuildDate(Assembly assembly, TimeZoneInfo target = null)
        {
            DateTime utc = File.GetLastWriteTimeUtc(assembly.Location);
            return TimeZoneInfo.ConvertTimeFromUtc(utc, target ?? TimeZoneInfo.Utc);
        }
    }
}
