using System;
using System.Collections.Generic;
using System.IO;

namespace LorraRex
{
    /// <summary>
    /// Plain text file logger shared by forms, dialogs and background tasks, so every write is
    /// locked. Each line starts with a local timestamp. A relative file name is placed in
    /// %userprofile%\Documents\QUAVIREX\Logs; LogToDesktop_ForPrototypingOnly writes a file of the
    /// same name on the desktop instead.
    /// </summary>
    public class QUAVIREX_log
    {
        #region Member Variables
        private readonly object _lock = new object();
        private readonly string _fileName;
        private readonly bool _append;
        /// <summary>
        /// Files already written by this logger. With append off, a file is emptied the first time
        /// this logger writes to it and appended to after that.
        /// </summary>
        private readonly HashSet<string> _started = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Constructor
        /// <summary>
        /// append = true keeps what earlier runs wrote; false starts each file anew on its first
        /// write.
        /// </summary>
        public QUAVIREX_log(string fileName, bool append)
        {
            _fileName = fileName;
            _append = append;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Quick timing and error notes during development: the line goes to the file name on the
        /// user's desktop. extra, when given (e.g. an exception), is written after the message.
        /// </summary>
        public void LogToDesktop_ForPrototypingOnly(string message, object extra = null)
        {
            string desktop = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Desktop");
            Write(Path.Combine(desktop, Path.GetFileName(_fileName)), extra == null ? message : message + " " + extra);
        }

        public void WriteDebug(string message)
        {
            string path = _fileName;
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Logs", path);
            }
            Write(path, message);
        }

        /// <summary>
        /// Every write is closed on return, so nothing is left buffered.
        /// </summary>
        public void Flush()
        {
        }
        #endregion

        #region Private Methods
        private void Write(string path, string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  " + message + Environment.NewLine;
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (!_append && _started.Add(path))
                {
                    File.WriteAllText(path, line);
                }
                else
                {
                    File.AppendAllText(path, line);
                }
            }
        }
        #endregion
    }
}
