// Stand-in for the event delegates, event arguments and exception of OpenLayers.Base: what a simulated
// subsystem passes to the handlers the DT9837A code attaches.
using System;

namespace OpenLayers.Base
{
    public delegate void BufferDoneHandler(object sender, BufferDoneEventArgs bufferDoneData);
    public delegate void QueueDoneHandler(object sender, GeneralEventArgs eventData);
    public delegate void QueueStoppedHandler(object sender, GeneralEventArgs eventData);
    public delegate void IOCompleteHandler(object sender, GeneralEventArgs eventData);
    public delegate void DriverRunTimeErrorEventHandler(object sender, DriverRunTimeErrorEventArgs eventData);

    public class GeneralEventArgs : EventArgs
    {
        public GeneralEventArgs(SubsystemBase subsystem)
        {
            Subsystem = subsystem;
            DateTime = DateTime.Now;
        }

        public SubsystemBase Subsystem { get; }
        public DateTime DateTime { get; }
    }

    public class BufferDoneEventArgs : GeneralEventArgs
    {
        public BufferDoneEventArgs(SubsystemBase subsystem, OlBuffer buffer) : base(subsystem)
        {
            OlBuffer = buffer;
        }

        public OlBuffer OlBuffer { get; }
    }

    public class DriverRunTimeErrorEventArgs : GeneralEventArgs
    {
        public DriverRunTimeErrorEventArgs(SubsystemBase subsystem, string message) : base(subsystem)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class OlException : Exception
    {
        public OlException(string message) : base(message)
        {
        }
    }
}
