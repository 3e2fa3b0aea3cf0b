using System;

namespace LorraRex
{
    /// <summary>
    /// Represents a subset of the USB event properties.
    /// This the data needed to identify new USB plugins.
    /// </summary>
    public class EventUsbMonitorEvent : EventArgs
    {
        /// <summary>
        /// The device model string returned in WMI
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// The drive letter associated with the USB device.
        /// </summary>
        public string Drive { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public EventUsbMonitorEvent()
        {

        }
    }
}
