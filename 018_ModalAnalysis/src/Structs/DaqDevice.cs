using System;
using System.Collections.Generic;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The project's DAQ device: its channels, and how many inputs it has.
    /// </summary>
    [Serializable]
    public class DaqDevice
    {
        public List<DaqChannel> Channels { get; set; } = new List<DaqChannel>();
        public int NumberOfChannels { get; set; }
    }
}
