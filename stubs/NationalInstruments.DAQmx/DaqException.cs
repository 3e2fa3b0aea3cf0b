// Stand-in for NationalInstruments.DAQmx.DaqException and TaskDoneEventArgs: the error a simulated
// task throws (unknown device, bad setting), and the arguments of a finished task.
using System;

namespace NationalInstruments.DAQmx
{
    public class DaqException : Exception
    {
        public DaqException(string message, int error) : base(message)
        {
            Error = error;
        }

        public int Error { get; }
    }

    public class TaskDoneEventArgs : EventArgs
    {
        public TaskDoneEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }

        public void CheckForException()
        {
            if (Error != null)
            {
                throw Error;
            }
        }
    }
}
