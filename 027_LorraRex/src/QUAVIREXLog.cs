using System;

namespace LorraRex
{
    /// <summary>
    /// Hands out a logger per class: the log file is named after the type.
    /// </summary>
    public static class QUAVIREXLog
    {
        public static QUAVIREX_log GetQUAVIREXLogger(Type type)
        {
            return new QUAVIREX_log(type.Name + ".log", true);
        }
    }
}
